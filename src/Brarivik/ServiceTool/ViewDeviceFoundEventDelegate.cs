namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Handlers receive the reporting object as sender and the event details in e.
    /// </summary>
    internal delegate void ViewDeviceFoundEventDelegate(object sender, ViewDeviceFoundEventArgs e);
}
