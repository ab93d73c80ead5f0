public delegate void RejectDelegate();
