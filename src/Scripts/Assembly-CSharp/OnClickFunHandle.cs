public delegate void OnClickFunHandle();
