/*
 * Checks the argument rules of HttpFileDownloadInfo. Each constructor argument is checked for null
 * and named in the ArgumentNullException, the absolute file name joins folder and name, and the
 * HttpStatus and DateLastModified setters reject null.
 */
using System;
using System.Net;
using Evritra.SystemUpdatePatch.BackgroundWorkers;
using Xunit;

namespace Tests
{
    public class HttpFileDownloadInfoTests
    {
        [Fact]
        public void ConstructorRejectsEachMissingValueByName()
        {
            DateTime now = DateTime.Now;
            // Null compiles for the status and the date only because those parameters accept null,
            // so their checks happen at run time like the string ones.
            Assert.Equal("downloadDir", Assert.Throws<ArgumentNullException>(() => new HttpFileDownloadInfo(null, "a.zip", HttpStatusCode.OK, now)).ParamName);
            Assert.Equal("fileName", Assert.Throws<ArgumentNullException>(() => new HttpFileDownloadInfo(@"C:\d", null, HttpStatusCode.OK, now)).ParamName);
            Assert.Equal("httpStatusCode", Assert.Throws<ArgumentNullException>(() => new HttpFileDownloadInfo(@"C:\d", "a.zip", null, now)).ParamName);
            Assert.Equal("dateLastModified", Assert.Throws<ArgumentNullException>(() => new HttpFileDownloadInfo(@"C:\d", "a.zip", HttpStatusCode.OK, null)).ParamName);
        }

        [Fact]
        public void RecordJoinsPathWithOneBackslashAndRejectsEmptySetterValues()
        {
            // The folder has no trailing backslash, so the expected path shows that exactly one
            // separator is inserted.
            HttpFileDownloadInfo info = new HttpFileDownloadInfo(@"C:\Updates", "patch.zip", HttpStatusCode.NotModified, new DateTime(2020, 1, 2));
            Assert.Equal(@"C:\Updates\patch.zip", info.AbsoluteFileName);
            Assert.Equal(HttpStatusCode.NotModified, info.HttpStatus);
            Assert.Throws<ArgumentNullException>(() => info.HttpStatus = null);
            Assert.Throws<ArgumentNullException>(() => info.DateLastModified = null);
            // Both values are unchanged after the rejected assignments, so a failed set leaves the
            // record as it was.
            Assert.Equal(HttpStatusCode.NotModified, info.HttpStatus);
            Assert.Equal(new DateTime(2020, 1, 2), info.DateLastModified);
        }
    }
}
