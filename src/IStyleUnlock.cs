/// <summary>
/// Handles a BtnStyleUpgrade box: lock, unlock, pointer enter and exit, confirm and cancel, fill
/// progress for each direction, and working-style changes.
/// </summary>
public interface IStyleUnlock
{
    void UnlockIt(BtnStyleUpgrade box);

    void LockIt(BtnStyleUpgrade box);

    void OnPEnter(BtnStyleUpgrade box);

    void OnPExit(BtnStyleUpgrade box);

    void ConfirmBtnUp();

    void CancelBtnUp();

    void UpdateUnlockProcess(float fillamount);

    void UpdateLockProcess(float fillAmout);

    void ChangeWorkingStyle(BtnStyleUpgrade target);
}
