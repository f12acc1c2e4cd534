/*
 * Module setup that registers the embedded SVG icon library under the key "integration" and adds
 * IntegrationLog to the model mapping.
 */
using CALRIBEX.LANVARO.Mapping;

namespace CALRIBEX.LANVARO.Integration.Meta.Module
{
    public class IntegrationModule : LANVARO.Module.Module
    {
        public const string ICON_LIBRARY = "integration";
        public override void Apply(ApplicationMappingConfiguration mapping)
        {
            mapping.Branding.SetEmbeddedIconLibrary(ICON_LIBRARY, "images/icons.svg");
            mapping.Model.RegisterType<Logging.IntegrationLog>();
        }
    }
}
