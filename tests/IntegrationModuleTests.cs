/*
 * Checks what IntegrationModule.Apply puts into a fresh mapping: the log entity as its only model
 * type, and an icon library named integration.
 */
using System.Linq;
using System.Xml.Linq;
using CALRIBEX.LANVARO.Integration.Logging;
using CALRIBEX.LANVARO.Integration.Meta.Module;
using CALRIBEX.LANVARO.Mapping;
using Xunit;

// The host's entity store is static, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALRIBEX.LANVARO.Integration.Tests
{
    public class IntegrationModuleTests
    {
        [Fact]
        public void ApplyRegistersTheLogEntityAndTheIconLibrary()
        {
            var mapping = new ApplicationMappingConfiguration();
            new IntegrationModule().Apply(mapping);

            Assert.Equal(new[] { typeof(IntegrationLog) }, mapping.Model.Types);
            var icons = XDocument.Parse(mapping.Branding.IconLibraries["integration"]);
            // The library text must parse as XML whose root children carry the ids call-in and
            // call-out, in that order, which are the names the log's icons use.
            Assert.Equal(new[] { "call-in", "call-out" }, icons.Root.Elements().Select(e => (string)e.Attribute("id")));
        }
    }
}
