public delegate void SliderChangeDelegate();
