// Stand-in for the phone: starts the app (filled in by the device work).
Console.WriteLine("device");
