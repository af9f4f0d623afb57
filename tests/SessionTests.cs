/*
 * Checks named sessions: create_session stores a connection under a session name, later steps that
 * give only SESSION use it, and end_session removes it. Session builds a self-closing step line
 * that carries no connection settings. Session errors arrive as their own exception types rather
 * than as an ActivityException.
 */
using System.Linq;
using AutoMate.Plugins;
using Xunit;

namespace AzureStorage.Tests
{
    public class SessionTests
    {
        private readonly Steps steps = new Steps();

        private string Session(string activity, string session, string settings = "")
        {
            return string.Format("<AMAZURESTORAGE ACTIVITY=\"{0}\" SESSION=\"{1}\" {2} />", activity, session, settings);
        }

        [Fact]
        public void OpenedSessionServesTwoStepsUntilEnded()
        {
            string prefix = Steps.Unique("sess");
            steps.RunLine(string.Format("<AMAZURESTORAGE ACTIVITY=\"create_session\" SESSION=\"s1\" {0} />", steps.Connection()));
            // This step and the listing carry no connection settings, so they depend on session
            // s1.
            steps.RunLine(Session("create_container", "s1", "CONTAINER=\"" + prefix + "\""));
            steps.RunLine(Session("blob_listcontainers", "s1", "PREFIX=\"" + prefix + "\" RESULTDATASET=\"found\""));
            steps.RunLine(Session("end_session", "s1"));

            Assert.Equal(new[] { prefix }, steps.Column("found", "Name"));
            // After end_session the name is gone, so using it throws SessionNotFoundException.
            Assert.Throws<SessionNotFoundException>(() => steps.RunLine(Session("blob_listcontainers", "s1", "RESULTDATASET=\"found\"")));
        }

        [Fact]
        public void SessionInUseAndNotFound()
        {
            string open = string.Format("<AMAZURESTORAGE ACTIVITY=\"create_session\" SESSION=\"twice\" {0} />", steps.Connection());
            steps.RunLine(open);
            // Opening a session under a name that is still open throws SessionInUseException.
            Assert.Throws<SessionInUseException>(() => steps.RunLine(open));
            Assert.Throws<SessionNotFoundException>(() => steps.RunLine(Session("end_session", "never")));
            Assert.Throws<SessionNotFoundException>(() => steps.RunLine(Session("list_queue", "never", "RESULTDATASET=\"q\"")));
        }

        [Fact]
        public void ListsEveryContainerUnderPrefixAcrossPages()
        {
            string prefix = Steps.Unique("page");
            // Two-digit suffixes give 23 names under one prefix; the container with another prefix
            // must not appear in the listing.
            var names = Enumerable.Range(0, 23).Select(i => prefix + i.ToString("00")).ToArray();
            foreach (var name in names)
                steps.Run("create_container", "CONTAINER=\"" + name + "\"");
            steps.Run("create_container", "CONTAINER=\"" + Steps.Unique("other") + "\"");

            steps.Run("blob_listcontainers", "PREFIX=\"" + prefix + "\" RESULTDATASET=\"all\"");

            // The result is sorted first, since listing order is not asserted.
            Assert.Equal(names, steps.Column("all", "Name").OrderBy(n => n).ToArray());
        }

        [Fact]
        public void BlankResultDatasetIsMissing()
        {
            // A whitespace-only RESULTDATASET counts as missing, and the exception names that
            // parameter.
            var e = Assert.Throws<MissingRequiredParameterException>(() => steps.Run("blob_listcontainers", "RESULTDATASET=\" \""));
            Assert.Equal("RESULTDATASET", e.ParameterName);
        }
    }
}
