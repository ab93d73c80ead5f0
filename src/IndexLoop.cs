/// <summary>
/// 用于人物思考计算下标
/// </summary>
public class IndexLoop
{
    /// <summary>
    /// With range 3: 0→1, 1→2, 2→0; anything ≥ range-1 returns 0.
    /// </summary>
    public static int Loop(int range, int curIndex)
    {
        if (curIndex >= range-1)
            return 0;
        else
            return curIndex = curIndex + 1;
    }
}
