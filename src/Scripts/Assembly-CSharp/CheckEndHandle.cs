public delegate void CheckEndHandle();
