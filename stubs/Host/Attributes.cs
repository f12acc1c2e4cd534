// Stand-in for the host framework's model attributes; each keeps the values it is given.
namespace CALRIBEX.LANVARO.Model.Attribute
{
    /// <summary>
    /// Attribute classes that only store values: constructor arguments become read-only properties,
    /// the others are settable or empty, and none acts on what it marks.
    /// </summary>
    public class PersistedEntityAttribute : System.Attribute
    {
    }

    public class ModuleItemAttribute : System.Attribute
    {
        public ModuleItemAttribute(string module, string item)
        {
            Module = module;
            Item = item;
        }

        public string Module { get; }
        public string Item { get; }
    }

    public class ArtworkAttribute : System.Attribute
    {
        public ArtworkAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ModelMethodAttribute : System.Attribute
    {
        public string ConfirmMessage { get; set; }
    }

    public class PersistedStateAttribute : System.Attribute
    {
    }

    public class AvailabilityAttribute : System.Attribute
    {
        public AvailabilityAttribute(Availability availability)
        {
            Availability = availability;
        }

        public Availability Availability { get; }
    }

    public class DefaultOutputAttribute : System.Attribute
    {
    }

    public class DefaultSortValueAttribute : System.Attribute
    {
        public OrderByMode Mode { get; set; }
    }

    public class FormatStringAttribute : System.Attribute
    {
        public FormatStringAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; }
    }

    public class PropertyContextAttribute : System.Attribute
    {
        public PropertyContextAttribute(string context)
        {
            Context = context;
        }

        public string Context { get; }
    }

    public class PersistedPropertyAttribute : System.Attribute
    {
        public int Length { get; set; }
    }
}
