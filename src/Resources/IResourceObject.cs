namespace BeastBreaker.Resources
{
    /// <summary>
    /// An item of a ResourceCollection, told when it joins or leaves one.
    /// </summary>
    public interface IResourceObject<T> where T : IResourceObject<T>
    {
        void OnAddedToCollection(ResourceCollection<T> collection);

        void OnRemovedFromCollection(ResourceCollection<T> collection);
    }

    /// <summary>
    /// Which item a ResourceCollection spends next.
    /// </summary>
    public enum SpendMethod
    {
        FIRST,
        LAST,
        RANDOM
    }
}
