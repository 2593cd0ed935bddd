// Part of the replacement of the platform, written from its callers.
namespace Welririx.Property
{
    /// <summary>The parcel a record names (key 1 or less: none).</summary>
    public class ParcelLink
    {
        public ParcelLink(int parcelKey)
        {
            ParcelKey = parcelKey;
        }

        public int ParcelKey { get; private set; }
    }

    /// <summary>The property a record names (key 1 or less: none).</summary>
    public class PropertyLink
    {
        public PropertyLink(int propertyKey)
        {
            PropertyKey = propertyKey;
        }

        public int PropertyKey { get; private set; }
    }

    /// <summary>The address a record names (key 1 or less: none).</summary>
    public class AddressLink
    {
        public AddressLink(int addressKey)
        {
            AddressKey = addressKey;
        }

        public int AddressKey { get; private set; }
    }
}
