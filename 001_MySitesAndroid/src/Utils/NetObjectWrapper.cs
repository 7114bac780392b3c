namespace MySites.Android.Utils
{
    /// <summary>
    /// Carries a managed object where a Java object is expected (a view's Tag, an adapter item).
    /// ExtensionMethods.Cast reads it back through Instance.
    /// </summary>
    public class NetObjectWrapper<T> : Java.Lang.Object
    {
        public NetObjectWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public T Instance => Value;
    }
}
