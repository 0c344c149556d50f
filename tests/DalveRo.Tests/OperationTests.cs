/*
 * Checks the two ways an operation can finish. In both, doWork runs the operation's delegate with
 * the values from its params object and passes the monitor along, so the delegate can report
 * status. The monitor is then told the operation is complete. If the delegate returns, its value
 * becomes Result. If it throws, the exception's message becomes the monitor's only error.
 */
using System.Threading;
using DalveRo.Operations;
using Xunit;

namespace DalveRo.Tests
{
    public class OperationTests
    {
        /// <summary>
        /// Records what an operation reports to it, with an event the tests wait on instead of
        /// relying on doWork having finished when it returns.
        /// </summary>
        private sealed class Monitor : IOperationMonitor
        {
            public readonly ManualResetEvent Completed = new ManualResetEvent(false);
            public string Status;
            public string[] Errors;

            public void setStatus(string status) { Status = status; }
            public void setErrors(string[] errors) { Errors = errors; }
            public void complete() { Completed.Set(); }
        }

        [Fact]
        public void OperationHandsItsDelegatesResultAndCompletionToTheMonitor()
        {
            Monitor monitor = new Monitor();
            CreateDocumentOperation op = new CreateDocumentOperation(
                (templateId, itemClassName, folderId, newFileName, m) =>
                {
                    m.setStatus("creating " + newFileName);
                    return folderId + "/" + newFileName + " from " + templateId;
                },
                new CreateDocumentOperationParams("tpl.xml", "Document", "Docs", "new.xml"));

            op.doWork(monitor);

            // The ten-second bound makes the test fail, rather than hang, if complete is never
            // called.
            Assert.True(monitor.Completed.WaitOne(10000));
            Assert.True(op.Succeeded);
            // Shows that the delegate got "Docs", "new.xml" and "tpl.xml" from the params in the
            // positions its parameters name.
            Assert.Equal("Docs/new.xml from tpl.xml", op.Result);
            Assert.Equal("creating new.xml", monitor.Status);
        }

        [Fact]
        public void AnOperationWhoseDelegateThrowsCompletesAsFailedWithTheError()
        {
            Monitor monitor = new Monitor();
            ImportDocumentOperation op = new ImportDocumentOperation(
                (folderId, templatePath, fileName, itemClassName, m) => { throw new ConnectorException("server down"); },
                new ImportDocumentOperationParams("Docs", "tpl.xml", "new.xml", "Document"));

            op.doWork(monitor);

            Assert.True(monitor.Completed.WaitOne(10000));
            Assert.False(op.Succeeded);
            // The thrown message reaches the monitor as a one-element array.
            Assert.Equal(new[] { "server down" }, monitor.Errors);
        }
    }
}
