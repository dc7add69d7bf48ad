using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Utilities;

namespace Alsanor.Services.Core.Storage
{
    /// <summary>
    /// Stores each entry as a file with its meta data in a companion "&lt;file&gt;.sbsmeta". Names are
    /// paths, relative to the base path when one is given. Files handed to UsePlayerPrefsFor are
    /// kept in PlayerPrefs instead, under the same keys, for the rest of the run.
    /// </summary>
    public class SbsFileStorage : SbsIoLockStorage
    {
        public const string META_EXTENSION = ".sbsmeta";

        private static readonly HashSet<string> _playerPrefsFiles = new HashSet<string>();

        private readonly string _basePath;

        public SbsFileStorage()
        {
        }

        public SbsFileStorage(string basePath)
        {
            _basePath = basePath;
        }

        public static void UsePlayerPrefsFor(string fileName)
        {
            lock (_playerPrefsFiles)
            {
                _playerPrefsFiles.Add(Path.GetFullPath(fileName));
            }
        }

        public static bool ShouldUsePlayerPrefs(string fileName)
        {
            lock (_playerPrefsFiles)
            {
                return _playerPrefsFiles.Count > 0 && _playerPrefsFiles.Contains(Path.GetFullPath(fileName));
            }
        }

        protected override void SaveContents(string name, string contents, int formatVersion)
        {
            SaveContents(name, new SbsRichData(contents, formatVersion));
        }

        protected override void SaveContents(string name, SbsRichData data)
        {
            string path = GetPath(name);
            string meta = data.MetaData.Serialize();

            if (ShouldUsePlayerPrefs(path))
            {
                PlayerPrefs.SetString(path + META_EXTENSION, meta);
                PlayerPrefs.SetString(path, data.Data);
                return;
            }

            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !RetryIO.DirectoryExists(directory))
            {
                RetryIO.CreateDirectory(directory);
            }
            // The meta data goes first: a write cut off in between leaves a file whose signature
            // does not match, which loading reports instead of reading half of it.
            RetryIO.WriteAllText(path + META_EXTENSION, meta);
            RetryIO.WriteAllText(path, data.Data);
        }

        protected override SbsRichData LoadContents(string name)
        {
            string path = GetPath(name);
            string contents;
            string meta = null;

            if (ShouldUsePlayerPrefs(path))
            {
                if (!PlayerPrefs.HasKey(path))
                {
                    return null;
                }
                contents = PlayerPrefs.GetString(path);
                meta = PlayerPrefs.GetString(path + META_EXTENSION, null);
            }
            else
            {
                if (!RetryIO.FileExists(path))
                {
                    return null;
                }
                contents = RetryIO.ReadAllText(path);
                if (RetryIO.FileExists(path + META_EXTENSION))
                {
                    meta = RetryIO.ReadAllText(path + META_EXTENSION);
                }
            }

            // Without readable meta data the entry has no format version and no signature.
            SbsMetaData metaData = SbsMetaData.TryCreateFromString(meta);
            return metaData != null ? new SbsRichData(contents, metaData) : new SbsRichData(contents);
        }

        protected override void DeleteContents(string name)
        {
            string path = GetPath(name);
            if (ShouldUsePlayerPrefs(path))
            {
                PlayerPrefs.DeleteKey(path);
                PlayerPrefs.DeleteKey(path + META_EXTENSION);
                return;
            }
            DeleteFile(path);
            DeleteFile(path + META_EXTENSION);
        }

        /// <summary>
        /// Deletes the files matching a pattern such as "*.json" (in the base path, or in the
        /// directory the pattern names), with their meta files.
        /// </summary>
        protected override void DeleteAllContents(string pattern)
        {
            string fullPattern = GetPath(pattern);
            string directory = Path.GetDirectoryName(fullPattern);
            if (string.IsNullOrEmpty(directory))
            {
                directory = ".";
            }
            if (!RetryIO.DirectoryExists(directory))
            {
                return;
            }
            foreach (string file in RetryIO.GetFiles(directory, Path.GetFileName(fullPattern)))
            {
                DeleteFile(file);
                DeleteFile(file + META_EXTENSION);
            }
        }

        private string GetPath(string name)
        {
            return string.IsNullOrEmpty(_basePath) ? name : Path.Combine(_basePath, name);
        }

        private static void DeleteFile(string path)
        {
            if (RetryIO.FileExists(path))
            {
                RetryIO.DeleteFile(path);
            }
        }
    }
}
