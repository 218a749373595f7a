// The host stand-in: the phone's part (platform services, window, renderer-like content creation, text screen),
// used to run and test the app without a device. This file: the MAUI context and the handler of the Application and its Window
// (MAUI's own ApplicationHandler throws on plain net10.0; this small one only gives the app and its window the context).
using Microsoft.Extensions.DependencyInjection;

namespace selmeRex.Stubs.Host;

/// <summary>The MAUI context of the phone: the app's services.</summary>
public sealed class HostMauiContext : IMauiContext
{
    public HostMauiContext(IServiceProvider services) => Services = services;

    public IServiceProvider Services { get; }

    public IMauiHandlersFactory Handlers => Services.GetRequiredService<IMauiHandlersFactory>();
}

/// <summary>
/// The handler of the Application and of its Window: no platform view, no mapping; just the context, which
/// MAUI finds through the parents (e.g. ShellContent resolving its page from the services).
/// </summary>
public sealed class HostElementHandler : IElementHandler
{
    public HostElementHandler(IMauiContext context) => MauiContext = context;

    public object PlatformView { get; } = new object();

    public IElement VirtualView { get; private set; }

    public IMauiContext MauiContext { get; private set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property)
    {
    }

    public void Invoke(string command, object args = null)
    {
    }

    public void DisconnectHandler() => VirtualView = null;
}
