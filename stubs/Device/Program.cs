// Stands in for the phone: the console that starts the app on the phone's text screen (args: --api URL --data DIR [--log FILE]).
var phone = PhoneStandIn.Phone.Start(args, Console.Out);
return phone.Run(Console.In);
