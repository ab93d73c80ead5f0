public delegate void OnCloseBox();
