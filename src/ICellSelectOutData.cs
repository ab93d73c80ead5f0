/*
 * Exposes a current Y cell list, a nested free-cell list, and a settable calculated flag.
 */
using System.Collections.Generic;

public interface ICellSelectOutData
{
    List<int> GetCurYCellList();

    List<List<int>> GetFreeCellList();

    bool HadCalcCell { get; set; }
}
