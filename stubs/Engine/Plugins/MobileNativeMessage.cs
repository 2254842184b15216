// Stands in for the native message box plug-in (MobileNativeMessage): prints the message.
using System;

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message)
    {
        Console.WriteLine("[native] {0}: {1}", title, message);
    }
}
