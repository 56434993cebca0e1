// Stands in for the course server's database: what the app sends, kept in memory and saved as one JSON file under --data.
using System.Text.Encodings.Web;
using System.Text.Json;

public class Store
{
    public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly JsonSerializerOptions Indented = new JsonSerializerOptions(Options) { WriteIndented = true };

    public class Registration
    {
        public string mnemonic;
        public string public_id = "";                   // empty until the player first signs in to this course
        public DateTime enrolled;
        public string session, preferences, progress, avatar;
        public Dictionary<string, string> device;       // fields of the last sign-in (model, uid, app_version, ...)
    }

    public class Player
    {
        public string email, name = "", pin;
        public bool refused;
        public List<Registration> registrations = new List<Registration>();
    }

    public class Questions
    {
        public int version;
        public string date, quiz, description, dataWeek;
    }

    public class ResetOrder
    {
        public string notification_id;
        public int logout, videos, subtitles, questions, local_data;
    }

    public Dictionary<string, Player> players = new Dictionary<string, Player>();              // by e-mail, lower case
    public Dictionary<string, string> sessionTokens = new Dictionary<string, string>();        // token of a refused sign-in -> e-mail
    public Dictionary<string, Questions> questions = new Dictionary<string, Questions>();      // by course mnemonic, once PUT /questions changed it
    public Dictionary<string, ResetOrder> resets = new Dictionary<string, ResetOrder>();       // pending device reset by public_id
    public Dictionary<string, List<Dictionary<string, string>>> rows = new Dictionary<string, List<Dictionary<string, string>>>();

    string path;

    public static Store Load(string path)
    {
        Store store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Options) : new Store();
        store.path = path;
        return store;
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path + ".tmp", ToJson());
        File.Move(path + ".tmp", path, true);
    }

    public string ToJson()
    {
        return JsonSerializer.Serialize(this, Indented);
    }

    public Player FindPlayer(string email)
    {
        return players.GetValueOrDefault(email.Trim().ToLowerInvariant());
    }

    public Player AddPlayer(string email)
    {
        Player player = new Player { email = email.Trim().ToLowerInvariant() };
        players[player.email] = player;
        return player;
    }

    public Registration Find(string publicId, out Player player)
    {
        foreach (Player p in players.Values)
        {
            foreach (Registration r in p.registrations)
            {
                if (publicId != null && publicId != "" && r.public_id == publicId)
                {
                    player = p;
                    return r;
                }
            }
        }
        player = null;
        return null;
    }

    public void Add(string kind, Dictionary<string, string> row)
    {
        row["at"] = DateTime.UtcNow.ToString("O");
        if (!rows.ContainsKey(kind))
        {
            rows[kind] = new List<Dictionary<string, string>>();
        }
        rows[kind].Add(row);
    }

    public List<Dictionary<string, string>> Rows(string kind)
    {
        return rows.GetValueOrDefault(kind) ?? new List<Dictionary<string, string>>();
    }
}
