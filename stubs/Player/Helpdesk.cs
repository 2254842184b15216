// Stands in for the helpdesk plug-in's own screens (a contact form and a knowledge base): it logs
// the screen it would show and reports it closed at once with OnSupportDone. It holds no replies,
// so it sends no SetNotificationCount.
using System;
using GameKit.DependencyInjection;
using GameKit.Services;

public static class Helpdesk
{
    public static void Register()
    {
        var messageService = IoC.Resolve<IMessageService>();
        messageService.Register("ShowContactUs", () => Show(messageService, "contact us"));
        messageService.Register("ShowKnowledgeBase", () => Show(messageService, "knowledge base"));
    }

    private static void Show(IMessageService messageService, string screen)
    {
        Console.WriteLine("[helpdesk] " + screen);
        messageService.Send("OnSupportDone");
    }
}
