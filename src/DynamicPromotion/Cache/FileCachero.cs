using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace DynamicPromotion.Cache
{
    /// <summary>
    /// Downloads each URL once into a cache folder; Load emits once the file is there, at once when
    /// it already was, and errors when the download fails. The download is awaited on a worker
    /// thread, since the promotion service calls from outside the main thread, so the result is
    /// emitted from there.
    /// </summary>
    public static class FileCachero
    {
        private static readonly string cacheFolder = Path.Combine(Application.persistentDataPath, "FileCachero");

        public static IObservable<Unit> Load(string url)
        {
            var path = GetCachePath(url);

            if (File.Exists(path))
                return Observable.ReturnUnit();

            return Observable.Create<Unit>(observer =>
            {
                var www = new WWW(url);
                Task.Run(() => Download(www, path, observer));
                return www;
            });
        }

        private static string GetCachePath(string url)
        {
            string hash;
            using (var sha256 = SHA256.Create())
                hash = BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
            return Path.Combine(cacheFolder, hash + Path.GetExtension(new Uri(url).AbsolutePath));
        }

        private static async Task Download(WWW www, string path, IObserver<Unit> observer)
        {
            while (www.isDone == false)
                await Task.Delay(10);

            if (string.IsNullOrEmpty(www.error) == false)
            {
                observer.OnError(new IOException($"FileCachero could not download {www.url}: {www.error}"));
                return;
            }

            Directory.CreateDirectory(cacheFolder);
            File.WriteAllBytes(path, www.bytes);

            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }
    }
}
