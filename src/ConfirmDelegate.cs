/// <summary>
/// Declares a callback type with no parameters and no return value.
/// </summary>
public delegate void ConfirmDelegate();
