// Stand-in for the RDM database server and its client library, which this machine lacks.
// It runs in the program's process: the "server" is a folder (the RDMServer setting, relative
// to the program's folder), each loaded database is a subfolder, and each record type of a
// database is a tab-separated text file named after the type, with the field names on its
// first line. An empty value is a null field. Only RDMServices calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RdmClient
{
    public static class RdmStatus
    {
        public const int Okay = 0;
        public const int ServerNotFound = -1;
    }

    public sealed class RdmSession
    {
        private readonly string root;

        private RdmSession(string root)
        {
            this.root = root;
        }

        /// <summary>Connects to the server; the status is RdmStatus.Okay or an error code.</summary>
        public static int Login(string server, out RdmSession session)
        {
            session = null;
            if (string.IsNullOrEmpty(server))
                return RdmStatus.ServerNotFound;
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, server);
            if (!Directory.Exists(root))
                return RdmStatus.ServerNotFound;
            session = new RdmSession(root);
            return RdmStatus.Okay;
        }

        /// <summary>The names of the databases the server has loaded.</summary>
        public List<string> LoadedDatabases()
        {
            return Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public RdmDatabase Open(string name)
        {
            string folder = Path.Combine(root, name);
            if (!Directory.Exists(folder))
                throw new IOException("RDM database not loaded: " + name);
            return new RdmDatabase(name, folder);
        }
    }

    public sealed class RdmDatabase
    {
        private readonly string folder;

        internal RdmDatabase(string name, string folder)
        {
            Name = name;
            this.folder = folder;
        }

        public string Name { get; }

        /// <summary>
        /// Every record of the type, each as the values of the given fields in their order; a
        /// field the record type lacks reads as null.
        /// </summary>
        public List<object[]> ReadRecords(string recordType, IList<string> fields)
        {
            string file = Path.Combine(folder, recordType + ".txt");
            if (!File.Exists(file))
                throw new IOException("Record type " + recordType + " not found in " + Name);
            string[] lines = File.ReadAllLines(file);
            string[] header = lines[0].Split('\t');
            int[] index = fields.Select(f => Array.FindIndex(header, h => string.Equals(h, f, StringComparison.OrdinalIgnoreCase))).ToArray();
            var records = new List<object[]>();
            foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
            {
                string[] values = line.Split('\t');
                records.Add(index.Select(i => i < 0 || i >= values.Length || values[i].Length == 0 ? null : (object)values[i]).ToArray());
            }
            return records;
        }
    }
}
