public delegate void OnOpenComplete();
