/*
 * Lets an object export midway state as a SaveDataContainer and reset or redo from one.
 */
using MMMobile;

public interface IMidwaySaveable
{
    SaveDataContainer ExtractMidway();

    void ResetMidway(SaveDataContainer _save);

    void RedoMidway(SaveDataContainer _save);
}
