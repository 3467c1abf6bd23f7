namespace Galnefen.AssetManagement
{
    /// <summary>
    /// An asset that knows the address it is loaded by, so saves can refer to it by that address.
    /// </summary>
    public interface IAddressable
    {
        string address { get; }
    }
}
