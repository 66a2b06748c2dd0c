public delegate void OnAppEventDelegate(int name, string[] param);
