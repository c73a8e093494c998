namespace Brarivik.ServiceTool
{
    /// <summary>
    /// Represents the method that will handle the device found events in BrarivikEthernetService3 Views.
    /// Handlers receive the reporting object as sender and the event details in e.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="ViewDeviceFoundEventArgs"/> instance containing the event data.</param>
    internal delegate void ViewDeviceFoundEventDelegate(object sender, ViewDeviceFoundEventArgs e);
}
