/*
 * Keeps the recent-project records in one JSON file. Each call reads and rewrites that file whole,
 * inside a single lock. Paths compare without regard to case. AddOrUpdate drops any record with
 * the same path and appends a fresh one stamped with the current time. LoadRecentProjects turns
 * records into models by checking each file on disk, then sorts them newest first;
 * ExistRecentProject picks the first usable one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MovieMaker.Common.Utls;
using MovieMaker.Models.Model.ProjectManagementModel;
using Newtonsoft.Json;

namespace MovieMaker.Bll.Repostories
{
    /// <summary>
    /// The recent-project list, kept as a JSON file in the recent-projects folder. One entry per
    /// project file; the newest edit comes first.
    /// </summary>
    public static class RecentProjectRepository
    {
        /// <summary>
        /// A single lock shared by every public method, so a read-modify-write in this process is
        /// never interleaved with another. It does not cover other processes using the same file.
        /// </summary>
        private static readonly object _Lock = new object();

        /// <summary>
        /// The serialized shape: property names are the JSON keys. Renaming one leaves that value
        /// at its default when an existing file is read.
        /// </summary>
        internal class RecentProjectRecord
        {
            public string Name { get; set; }
            public string SavePath { get; set; }
            public string CppSavePath { get; set; }
            public bool IsAutoSave { get; set; }
            public string Type { get; set; }
            public DateTime LastEditTime { get; set; }
        }

        internal static string StorePath
        {
            get { return Path.Combine(PathUtils.RecentProjectsCachePath, "RecentProjects.json"); }
        }

        /// <summary>
        /// The most recently edited project that can still be opened, or null when there is none.
        /// </summary>
        public static RecentProjectModel ExistRecentProject()
        {
            // Entries whose file no longer exists are skipped here, not removed from the store.
            return LoadRecentProjects().FirstOrDefault(p => p.CanUse);
        }

        public static List<RecentProjectModel> LoadRecentProjects()
        {
            lock (_Lock)
            {
                // Sorting happens after ToModel, so an existing file's last write time replaces
                // the stored one. Example: a record stamped 10:00 whose file was written at 12:00
                // sorts as 12:00.
                return ReadRecords()
                    .Select(ToModel)
                    .OrderByDescending(p => p.LastEditTime)
                    .ToList();
            }
        }

        /// <summary>
        /// Adds the project file to the list, or refreshes its entry when it is already there.
        /// </summary>
        public static void AddOrUpdate(string name, string savePath, string cppSavePath, bool isAutoSave, string type)
        {
            lock (_Lock)
            {
                var records = ReadRecords();
                // Removing before adding keeps one entry per path; two paths that differ only in
                // case count as the same.
                records.RemoveAll(r => SamePath(r.SavePath, savePath));
                // Appended at the end; order in the file does not matter because
                // LoadRecentProjects sorts.
                records.Add(new RecentProjectRecord
                {
                    Name = name,
                    SavePath = savePath,
                    CppSavePath = cppSavePath,
                    IsAutoSave = isAutoSave,
                    Type = type,
                    LastEditTime = DateTime.Now
                });
                WriteRecords(records);
            }
        }

        public static void Remove(string savePath)
        {
            lock (_Lock)
            {
                var records = ReadRecords();
                // Writes only when something was removed, so an unknown path leaves the file
                // untouched and does not create it.
                if (records.RemoveAll(r => SamePath(r.SavePath, savePath)) > 0)
                {
                    WriteRecords(records);
                }
            }
        }

        /// <summary>
        /// Removes the entries of the project files in that folder.
        /// </summary>
        public static void RemoveInFolder(string folder)
        {
            lock (_Lock)
            {
                var records = ReadRecords();
                // Compares each record's containing directory exactly with folder. Files in
                // subfolders are kept, and "C:\P\" does not match "C:\P", which is what
                // GetDirectoryName returns.
                if (records.RemoveAll(r => SamePath(Path.GetDirectoryName(r.SavePath), folder)) > 0)
                {
                    WriteRecords(records);
                }
            }
        }

        private static RecentProjectModel ToModel(RecentProjectRecord record)
        {
            // File.Exists is false for a null or empty path, so such a record shows as unusable
            // with size 0.
            bool exists = File.Exists(record.SavePath);
            return new RecentProjectModel
            {
                Name = record.Name,
                SavePath = record.SavePath,
                CppSavePath = record.CppSavePath,
                IsAutoSave = record.IsAutoSave,
                Type = record.Type,
                CanUse = exists,
                LastEditTime = exists ? File.GetLastWriteTime(record.SavePath) : record.LastEditTime,
                Size = exists ? new FileInfo(record.SavePath).Length : 0
            };
        }

        private static bool SamePath(string a, string b)
        {
            // Two nulls compare equal, so Remove(null) drops records whose SavePath is null.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static List<RecentProjectRecord> ReadRecords()
        {
            if (!File.Exists(StorePath))
            {
                // With no file yet, callers start from an empty list; the file is created only by
                // a write.
                return new List<RecentProjectRecord>();
            }
            // JSON "null" or an empty file yields null and becomes an empty list; malformed JSON
            // throws from the deserializer.
            return JsonConvert.DeserializeObject<List<RecentProjectRecord>>(File.ReadAllText(StorePath))
                ?? new List<RecentProjectRecord>();
        }

        private static void WriteRecords(List<RecentProjectRecord> records)
        {
            // Creates the folder on the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(records, Formatting.Indented));
        }
    }
}
