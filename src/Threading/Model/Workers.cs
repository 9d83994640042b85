/*
 * A shared download worker that accepts either a DownloadInfo or a URL string as the product. It
 * starts an asynchronous download and calls the product's callback when the download ends.
 */
using System.Net.Download;

namespace System.Threading.Model
{
    public static class Workers
    {
        public static IWorker DownloadWorker=new ActionWorker(pinfo =>
        {
            var info = pinfo.Product as DownloadInfo;
            if (info == null)
            {
                var url = pinfo.Product as string;
                if (url != null)
                    pinfo.Product = info = new DownloadInfo(url,null,new IO.MemoryStream(), 4*1024, 15000);
            }
            // The product is stored on the DownloadInfo so that the completion handler can find it
            // and call its callback.
            info.InternalArgument = pinfo;
            DownloadEx.BeginDownload(info, dinfo =>
            {
                var p = dinfo.InternalArgument as ProductInfo;
                p.Callback();
            });
        }, false);
    }
}
