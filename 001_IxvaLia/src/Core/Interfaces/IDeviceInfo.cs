/*
 * Read-only device and app identity values that platform code supplies to shared code.
 */
namespace IxvaLia.Core.Interfaces {
    public interface IDeviceInfo
    {
        string AppVersion { get; }
        
        string DeviceId { get; }
        
        string AppId { get; }
    }
}
