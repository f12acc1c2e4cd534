/*
 * Checks what LogSuccess and LogFailure store, how status and direction turn into a status and an
 * icon, and that Clear empties the store. Each test starts from an empty store, because xUnit
 * builds a new instance for each test and the constructor clears the log.
 */
using System.Linq;
using CALRIBEX.LANVARO.Integration.Logging;
using CALRIBEX.LANVARO.Model;
using Xunit;

namespace CALRIBEX.LANVARO.Integration.Tests
{
    public class IntegrationLogTests
    {
        public IntegrationLogTests()
        {
            IntegrationLog.Clear();
        }

        [Fact]
        public void LoggedCallsAreStoredWithTheirStatusIconAndName()
        {
            IntegrationLog.LogSuccess("Test", CallDirection.Incoming, "POST", "http://host/in", "{}", "{}");
            IntegrationLog.LogFailure("Test", CallDirection.Outgoing, "GET", "http://host/out", "", "{}");

            // Assert.Collection expects exactly two entries in the order they were logged.
            // Incoming gives the call-in icon and Outgoing the call-out icon, and ToString joins
            // the method and the URL with a dash.
            Assert.Collection(EntityStore.Query<IntegrationLog>(),
                log =>
                {
                    Assert.Equal(EntityStatus.StatusSeverity.Success, log.GetStatus().Severity);
                    Assert.Equal("success", log.GetStatus().Name);
                    Assert.Equal("integration:call-in", log.GetIconName());
                    Assert.Equal("POST - http://host/in", log.ToString());
                },
                log =>
                {
                    Assert.Equal(EntityStatus.StatusSeverity.Error, log.GetStatus().Severity);
                    Assert.Equal("failure", log.GetStatus().Name);
                    Assert.Equal("integration:call-out", log.GetIconName());
                    Assert.Equal("GET - http://host/out", log.ToString());
                });
        }

        [Fact]
        public void StatusAndDirectionOutsideTheirEnumsShowUnknownAndNoIcon()
        {
            // The entry is built directly and never saved. The value 2 lies outside both enums, so
            // the status is expected to be Disabled and unknown, with no icon.
            var log = new IntegrationLog { Status = (ResultStatus)2, Direction = (CallDirection)2 };

            Assert.Equal(EntityStatus.StatusSeverity.Disabled, log.GetStatus().Severity);
            Assert.Equal("unknown", log.GetStatus().Name);
            Assert.Null(log.GetIconName());
        }

        [Fact]
        public void ClearLeavesNoEntries()
        {
            for (var i = 0; i < 3; i++)
                IntegrationLog.LogSuccess("Test", CallDirection.Outgoing, "GET", "http://host/" + i, "", "{}");

            IntegrationLog.Clear();

            Assert.Empty(EntityStore.Query<IntegrationLog>());
        }
    }
}
