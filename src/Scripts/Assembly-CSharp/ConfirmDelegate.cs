public delegate void ConfirmDelegate();
