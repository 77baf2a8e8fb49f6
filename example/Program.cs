using System;
using Android;
using Android.Content;
using DorvaTia.Droid;

// The host's part: the launch Intent as a notification sets it, then Android's launcher starts
// MainActivity. The app runs until standard input ends.
var intent = new Intent(Intent.ActionMain);
string[] extras = { "PageType", "CarNumber", "ReceiptNumber" };
for (var i = 0; i < args.Length && i < extras.Length; i++)
    intent.PutExtra(extras[i], args[i]);

AndroidHost.Launch<MainActivity>(intent);

while (Console.ReadLine() != null)
{
}
