// Stand-in for the host framework's module base class; the host applies each module at its start.
using CALRIBEX.LANVARO.Mapping;

namespace CALRIBEX.LANVARO.Module
{
    public abstract class Module
    {
        public abstract void Apply(ApplicationMappingConfiguration mapping);
    }
}
