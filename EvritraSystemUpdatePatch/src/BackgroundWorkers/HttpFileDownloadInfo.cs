/*
 * Holds the details of one downloaded file: the download directory, the file name, the HTTP status
 * code and the last-modified date, and joins directory and name into a full path. The
 * four-argument constructor rejects any null argument, and the status and date setters reject
 * null. The parameterless constructor leaves all four fields unset, and the directory and name
 * setters accept null.
 */
using System;
using System.Net;

namespace Evritra.SystemUpdatePatch.BackgroundWorkers
{
	internal class HttpFileDownloadInfo
	{
		private string m_downloadDir;
		private string m_fileName;
		private HttpStatusCode? m_httpStatusCode;
		private DateTime? m_dateLastModified;
		/// <summary>
		/// Leaves every field null, so HttpStatus and DateLastModified read as null until they are
		/// set.
		/// </summary>
		public HttpFileDownloadInfo()
		{
		}
		public HttpFileDownloadInfo(string downloadDir, string fileName, HttpStatusCode? httpStatusCode, DateTime? dateLastModified)
		{
			if (downloadDir == null)
			{
				throw new ArgumentNullException("downloadDir", "The parameter downloadDir is null");
			}
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName", "the parameter fileName is null");
			}
			if (!httpStatusCode.HasValue)
			{
				throw new ArgumentNullException("httpStatusCode", "the parameter httpStatusCode is null");
			}
			if (!dateLastModified.HasValue)
			{
				throw new ArgumentNullException("dateLastModified", "the parameter dateLastModified is null");
			}
			this.m_downloadDir = downloadDir;
			this.m_fileName = fileName;
			this.m_httpStatusCode = httpStatusCode;
			this.m_dateLastModified = dateLastModified;
		}
		public string DownloadDir
		{
			get
			{
				return this.m_downloadDir;
			}
			set
			{
				this.m_downloadDir = value;
			}
		}
		public string FileName
		{
			get
			{
				return this.m_fileName;
			}
			set
			{
				this.m_fileName = value;
			}
		}
		public string AbsoluteFileName
		{
			get
			{
				// Joins with a single backslash, so "C:\dl" and "a.zip" give "C:\dl\a.zip". A null
				// field adds nothing to the result.
				return this.m_downloadDir + "\\" + this.m_fileName;
			}
		}
		public HttpStatusCode? HttpStatus
		{
			get
			{
				return this.m_httpStatusCode;
			}
			set
			{
				// The property type is nullable, but null can only come from the parameterless
				// constructor, never from this setter.
				if (!value.HasValue)
				{
					throw new ArgumentNullException("value", "The setter value is null");
				}
				this.m_httpStatusCode = value;
			}
		}
		public DateTime? DateLastModified
		{
			get
			{
				return this.m_dateLastModified;
			}
			set
			{
				if (!value.HasValue)
				{
					throw new ArgumentNullException("value", "the setter value is null");
				}
				this.m_dateLastModified = value;
			}
		}
	}
}
