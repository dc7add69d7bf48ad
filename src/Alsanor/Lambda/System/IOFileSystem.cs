/*
 * File system operations returned as deferred IO actions. Creating and removing directories and
 * files yields Unit, while file listings and reads wrap their results in Option.
 */
using System.IO;
using System;

using Alsanor.Lambda.Data;
using Alsanor.Lambda.Control.Monad;

namespace Alsanor.Lambda.System
{
	public interface IOFileSystem
	{
		IO<Unit> CreateDirectory(DirectoryInfo d);
		IO<Unit> RemoveDirectory(DirectoryInfo d);
		
		IO<Option<FileInfo[]>> GetFiles(DirectoryInfo d);
		IO<Option<FileInfo[]>> GetFiles(DirectoryInfo d, String searchPattern);
		IO<Option<FileInfo[]>> GetFilesRecursive(DirectoryInfo d, String searchPattern);
		IO<Unit> RemoveFile(FileInfo f);
		
		IO<Option<Byte[]>> ReadFile(FileInfo f);
		IO<Unit> WriteFile(FileInfo f, Byte[] b);
	}
}
