/*
 * Declares the callback signatures raised for a tamper state change, a device status byte and a
 * badge read.
 */
using System;

namespace VeldaNix.SmartReader.OSDP
{
    /// <summary>
    /// Delegated method to handle a reader status change
    /// </summary>
    public delegate void TamperStatusChangedCallback(bool isTamperOk);
    public delegate void DeviceStatusChangedCallback(Byte status);
    public delegate void BadgeReceivedCallback(string badge_read);
}
