// Stand-in for the download library (Tvt.FileDownloader): the record of one file to fetch.
namespace Tvt.FileDownloader
{
    public class FileToDownloadBean
    {
        public string LocalPath { get; set; }
        public string CRC { get; set; }
    }
}
