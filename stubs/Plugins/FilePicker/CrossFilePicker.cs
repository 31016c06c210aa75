// Stands in for Plugin.FilePicker, which is not served: the picker yields the files a test hands in, and is cancelled when there are none.
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation : IFilePicker
    {
        /// <summary>
        /// Paths of the files the user picks, in the order of the picks.
        /// </summary>
        public ConcurrentQueue<string> PickedFiles { get; } = new ConcurrentQueue<string>();

        public Task<FileData> PickFile()
        {
            return Task.FromResult(PickedFiles.TryDequeue(out var path) ? new FileData(path) : null);
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }

    public class FileData
    {
        private readonly string filePath;

        public FileData(string filePath)
        {
            this.filePath = filePath;
        }

        public string FileName => Path.GetFileName(filePath);

        public Stream GetStream()
        {
            return File.OpenRead(filePath);
        }
    }
}
