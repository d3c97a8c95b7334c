// Stand-in for Xamarin.Essentials' share sheet and file picker (see Device.cs): sharing prints the
// file it would hand on; the picker asks on the console for the path of the file.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public abstract class FileBase
	{
		protected FileBase(string fullPath)
		{
			FullPath = fullPath;
		}

		public string FullPath { get; }

		public string FileName => Path.GetFileName(FullPath);

		/// <summary>
		/// The file's bytes in memory, so that reading them ends at once on the main thread, as
		/// the host's screen expects (a FileStream reads asynchronously on the thread pool).
		/// </summary>
		public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(new MemoryStream(File.ReadAllBytes(FullPath)));
	}

	public class FileResult : FileBase
	{
		public FileResult(string fullPath) : base(fullPath)
		{
		}
	}

	public class ShareFile : FileBase
	{
		public ShareFile(string fullPath) : base(fullPath)
		{
		}
	}

	public abstract class ShareRequestBase
	{
		public string Title { get; set; }
	}

	public class ShareFileRequest : ShareRequestBase
	{
		public ShareFile File { get; set; }
	}

	public static class Share
	{
		public static Task RequestAsync(ShareFileRequest request)
		{
			Console.WriteLine($"[share] {request.Title}: {request.File.FullPath}");
			return Task.CompletedTask;
		}
	}

	public class PickOptions
	{
	}

	public static class FilePicker
	{
		/// <summary>
		/// Reads the path of the chosen file from the next console line; an empty line cancels.
		/// </summary>
		public static Task<FileResult> PickAsync(PickOptions options = null)
		{
			Console.WriteLine("[file picker] type the path of a file (empty line cancels)");
			string path = Console.In.ReadLine()?.Trim();
			return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
		}
	}
}
