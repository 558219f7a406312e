/*
 * Declares the frame transport contract: open or close a link, set or read its baud rate, send a
 * frame, and receive one within a timeout.
 */
namespace VeldaNix.SmartReader.OSDP
{
    /// <summary>
    /// OSDP communication over virtual com abstraction layer
    /// </summary>
    public interface OSDPComm
    {
        string GetName();
        bool Open();
        bool Close();
        bool SetBaudrate(int baudrate);
        int GetBaudrate();
        byte[] ReceiveFrame(int timeout_ms);
        bool SendFrame(byte[] buffer);
    }
}
