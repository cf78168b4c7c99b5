/*
 * Gives the device hash; tests expect Base64 SHA-256 of a registry-stored key.
 */
namespace App.Interfaces
{
    public interface IDeviceTokenService
    {
        string GetDeviceHash();
    }
}
