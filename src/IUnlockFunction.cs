/// <summary>
/// Handles an UnlockBox: lock, unlock, pointer enter and exit, and a float fill progress for
/// unlocking and for locking.
/// </summary>
public interface IUnlockFunction
{
    void UnlockIt(UnlockBox box);

    void LockIt(UnlockBox box);

    void OnPEnter(UnlockBox box);

    void OnPExit(UnlockBox box);

    void UpdateUnlockProcess(float fillamount);

    void UpdateLockProcess(float fillAmout);
}
