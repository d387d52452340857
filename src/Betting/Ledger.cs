/*
 * Keeps a grid of ulong amounts for each named ledger, where every row is a list of cells, and
 * stores each ledger as a JSON file named after it in one folder. ScanFolder sets the shared
 * static FolderPath and fills Names, so it should run before the other static calls. Until then
 * FolderPath is empty and files resolve against the working directory. Create, Load and Save all
 * build paths through GetFilePath and keep Name, which is not in the JSON, matched to the file
 * name. SetCell grows rows on demand and drops the last row once all its cells are zero.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Betting
{
    internal class Ledger
    {
        [JsonIgnore]
        public const string DefaultFolder = "Money";

        [JsonIgnore]
        public const string FileExtension = "mny";

        [JsonIgnore]
        public const int DefaultCapacity = 3;

        [JsonIgnore]
        public const int DefaultLimit = 50;

        /// <summary>
        /// Shared by all instances: ScanFolder refills it, Create appends to it and Delete removes
        /// from it.
        /// </summary>
        [JsonIgnore]
        public static List<string> Names = new();

        [JsonIgnore]
        public static string FolderPath = string.Empty;

        /// <summary>
        /// Struttura dati: List<[Page 1..n]>
        /// [Page...]: List<ulong>{[Valore cella 1..n]}
        /// </summary>
        private List<List<ulong>>? _cells;

        private string? _name;

        /// <summary>
        /// This grid is the only member written to JSON, because every other public member is
        /// marked JsonIgnore.
        /// </summary>
        public List<List<ulong>>? Cells { get => _cells; set => _cells = value; }

        /// <summary>
        /// Struttura dati: List<[Page 1..n]>
        /// [Page...]: List<ulong>{[Valore cella 1..n]}
        /// </summary>
        [JsonIgnore]
        public List<List<ulong>>? CellsReadOnly { get => Cells; }

        [JsonIgnore]
        public int RowCount
        {
            get => Cells?.Count ?? 0;
        }

        [JsonIgnore]
        public string? Name { get => _name; private set => _name = value; }

        /// <summary>
        /// Returns ulong.MaxValue rather than zero for a missing grid, a missing or null row, or an
        /// out-of-range cell, so an absent cell reads differently from a stored zero.
        /// </summary>
        public ulong GetCell(int row, int cell)
        {
            if (Cells != null && row >= 0 && row < Cells.Count)
            {
                List<ulong>? values = Cells[row];
                if (values != null && cell >= 0 && cell < values.Count)
                {
                    return values[cell];
                }
            }
            return ulong.MaxValue;
        }

        public void SetCell(int row, int cell, ulong value)
        {
            if (Cells == null)
            {
                Cells = new List<List<ulong>>();
            }
            // A nonzero value pads the grid as needed. Setting row 2, cell 1 on an empty grid adds
            // rows 0, 1 and 2, each with capacity 3, then pads row 2 with one zero to give [0,
            // value].
            if (value != 0)
            {
                List<ulong>? values;
                if (row >= Cells.Count)
                {
                    for (int i = Cells.Count; i <= row; ++i)
                    {
                        Cells.Add(new List<ulong>(DefaultCapacity));
                    }
                }
                values = Cells[row];
                if (cell >= values.Count)
                {
                    for (int i = values.Count; i <= cell; ++i)
                    {
                        values.Add(0);
                    }
                }
                values[cell] = value;
            }
            else
            {
                // A zero is written only into a cell that already exists, so it never grows the
                // grid. If that row is the last one and now holds only zeros, it is removed. Only
                // that single row is checked.
                if (row < Cells.Count && cell < Cells[row].Count)
                {
                    Cells[row][cell] = value;
                    if (row == Cells.Count - 1)
                    {
                        if (Cells[row].FindIndex(v => v != 0) < 0)
                        {
                            Cells.RemoveAt(row);
                        }
                    }
                }
            }
        }

        public static void ScanFolder(string pathFolder = "")
        {
            Names.Clear();
            // Any exception is ignored, which can leave Names empty or only partly filled.
            try
            {
                // An empty argument selects the relative folder "Money".
                FolderPath = pathFolder == string.Empty ? DefaultFolder : pathFolder;
                DirectoryInfo di = new DirectoryInfo(FolderPath);
                if (di.Exists)
                {
                    foreach (FileInfo fi in di.GetFiles("*." + FileExtension))
                    {
                        Names.Add(Path.GetFileNameWithoutExtension(fi.Name));
                    }
                }
                else
                {
                    // A folder that did not exist is created and leaves Names empty.
                    Directory.CreateDirectory(FolderPath);
                }
            }
            catch (Exception) { }
        }

        public static string GetFilePath(string name)
        {
            string path = FolderPath;
            // The system's separator is added only when the folder is not empty and does not
            // already end in a separator. For example, "Money" and "x" give "Money/x.mny" ("Money\x.mny"
            // on Windows), while an empty FolderPath gives "x.mny".
            if (path != string.Empty && !path.EndsWith("\\") && !path.EndsWith("/"))
            {
                path += Path.DirectorySeparatorChar;
            }
            path += name;
            path += "." + FileExtension;
            return path;
        }

        public static Ledger? Create(string name)
        {
            if (name != null && name != string.Empty)
            {
                // The new ledger has no cells, so Save writes a null grid.
                Ledger ledger = new Ledger() { Name = name };
                Save(ledger, name);
                Names.Add(name);
                return ledger;
            }
            return null;
        }

        public static void Delete(string name)
        {
            Names.Remove(name);
            // Names is updated before the file is removed. File.Delete does not throw when the
            // file is absent.
            File.Delete(GetFilePath(name));
        }

        public static Ledger? Load(string name)
        {
            if (name != string.Empty)
            {
                string filePath = GetFilePath(name);
                if (File.Exists(filePath))
                {
                    Ledger? ledger = JsonSerializer.Deserialize<Ledger>(File.ReadAllText(filePath));
                    if (ledger != null)
                    {
                        // Name is not stored in the JSON, so it is restored from the name used to
                        // find the file.
                        ledger.Name = name;
                    }
                    return ledger;
                }
            }
            return null;
        }

        public static void Save(Ledger ledger, string name = "")
        {
            // With no name given, the ledger's own Name is used. Afterwards Name is set to the
            // name the file was saved under, so saving under a new name renames the ledger in
            // memory.
            if (name == string.Empty)
            {
                name = ledger.Name ?? string.Empty;
            }
            string filePath = GetFilePath(name);
            JsonSerializerOptions options = new();
            string jsonString = JsonSerializer.Serialize(ledger, options);
            File.WriteAllText(filePath, jsonString);
            if (ledger != null)
            {
                ledger.Name = name;
            }
        }
    }
}
