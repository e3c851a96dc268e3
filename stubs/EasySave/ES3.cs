// Stand-in for Easy Save 3 (ES3, ES3Settings): keyed values saved to files as a JSON object
// { key: { "__type": ..., "value": ... } } written with Newtonsoft.Json, optionally gzip-compressed and AES-encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class ES3Settings
{
    private static ES3Settings _defaultSettings;

    /// <summary>The settings used when none are given ("SaveFile.es3" in Application.persistentDataPath, no encryption).</summary>
    public static ES3Settings defaultSettings => _defaultSettings ??= new ES3Settings(true);

    public string path = "SaveFile.es3";
    public ES3.EncryptionType encryptionType = ES3.EncryptionType.None;
    public ES3.CompressionType compressionType = ES3.CompressionType.None;
    public string encryptionPassword = "password";

    /// <summary>
    /// The defaults are fixed by these field initializers; Easy Save instead loads its default
    /// settings from the settings asset it keeps in the project's Resources, so edits made there
    /// have no effect on this stub.
    /// </summary>
    private ES3Settings(bool isDefault) { }

    public ES3Settings(params Enum[] enums) : this((string)null, enums) { }

    public ES3Settings(string path, params Enum[] enums)
    {
        var d = defaultSettings;
        this.path = path ?? d.path;
        encryptionType = d.encryptionType;
        compressionType = d.compressionType;
        encryptionPassword = d.encryptionPassword;
        // Only encryption and compression values are applied and any other enum is silently
        // ignored; Easy Save's constructor also accepts its location, directory, format and
        // reference-mode enums.
        foreach (var e in enums ?? Array.Empty<Enum>())
        {
            if (e is ES3.EncryptionType et) encryptionType = et;
            else if (e is ES3.CompressionType ct) compressionType = ct;
        }
    }

    /// <summary>Absolute path of the file: relative paths are inside Application.persistentDataPath.</summary>
    public string FullPath => Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);

    internal ES3Settings WithPath(string filePath)
    {
        var s = (ES3Settings)MemberwiseClone();
        s.path = filePath;
        return s;
    }
}

public static class ES3
{
    public enum EncryptionType { None, AES }
    public enum CompressionType { None, Gzip }

    // ---- Save ----
    public static void Save<T>(string key, T value) => Save(key, value, ES3Settings.defaultSettings);
    public static void Save<T>(string key, T value, string filePath) => Save(key, value, ES3Settings.defaultSettings.WithPath(filePath));
    public static void Save<T>(string key, T value, string filePath, ES3Settings settings) => Save(key, value, (settings ?? ES3Settings.defaultSettings).WithPath(filePath));

    public static void Save<T>(string key, T value, ES3Settings settings)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        settings ??= ES3Settings.defaultSettings;
        var root = File.Exists(settings.FullPath) ? ReadFile(settings) : new JObject();
        var type = value?.GetType() ?? typeof(T);
        root[key] = new JObject
        {
            ["__type"] = type.FullName + "," + type.Assembly.GetName().Name,
            ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer),
        };
        WriteFile(settings, root);
    }

    // ---- Load ----
    public static T Load<T>(string key) => Load<T>(key, ES3Settings.defaultSettings);
    public static T Load<T>(string key, string filePath) => Load<T>(key, ES3Settings.defaultSettings.WithPath(filePath));
    public static T Load<T>(string key, string filePath, ES3Settings settings) => Load<T>(key, (settings ?? ES3Settings.defaultSettings).WithPath(filePath));

    public static T Load<T>(string key, ES3Settings settings)
    {
        settings ??= ES3Settings.defaultSettings;
        if (!File.Exists(settings.FullPath)) throw new FileNotFoundException($"File \"{settings.FullPath}\" could not be found.", settings.FullPath);
        var root = ReadFile(settings);
        if (!root.TryGetValue(key, out var entry)) throw new KeyNotFoundException($"Key \"{key}\" was not found in file \"{settings.FullPath}\".");
        return ReadEntry<T>(entry);
    }

    public static T Load<T>(string key, T defaultValue) => Load(key, defaultValue, ES3Settings.defaultSettings);

    public static T Load<T>(string key, T defaultValue, ES3Settings settings)
    {
        settings ??= ES3Settings.defaultSettings;
        if (!File.Exists(settings.FullPath)) return defaultValue;
        var root = ReadFile(settings);
        return root.TryGetValue(key, out var entry) ? ReadEntry<T>(entry) : defaultValue;
    }

    // ---- Files ----
    public static void DeleteFile() => DeleteFile(ES3Settings.defaultSettings);
    public static void DeleteFile(string filePath) => DeleteFile(ES3Settings.defaultSettings.WithPath(filePath));

    public static void DeleteFile(ES3Settings settings)
    {
        var path = (settings ?? ES3Settings.defaultSettings).FullPath;
        if (File.Exists(path)) File.Delete(path);
    }

    private static T ReadEntry<T>(JToken entry)
    {
        var value = entry is JObject o && o.ContainsKey("__type") ? o["value"] : entry;
        if (value == null || value.Type == JTokenType.Null) return default;
        // A base or object-typed key keeps the saved concrete type.
        var stored = entry is JObject jo ? ResolveType((string)jo["__type"]) : null;
        if (stored != null && stored != typeof(T) && typeof(T).IsAssignableFrom(stored))
            return (T)value.ToObject(stored, Serializer);
        return value.ToObject<T>(Serializer);
    }

    private static Type ResolveType(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        var type = Type.GetType(name, false);
        if (type != null) return type;
        var shortName = name.Split(',')[0];
        return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(shortName, false)).FirstOrDefault(t => t != null);
    }

    private static JObject ReadFile(ES3Settings settings)
    {
        byte[] bytes = File.ReadAllBytes(settings.FullPath);
        if (settings.encryptionType == EncryptionType.AES) bytes = Decrypt(bytes, settings.encryptionPassword);
        if (settings.compressionType == CompressionType.Gzip)
        {
            using var input = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
            using var output = new MemoryStream();
            input.CopyTo(output);
            bytes = output.ToArray();
        }
        var text = Encoding.UTF8.GetString(bytes);
        try { return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
        catch (JsonReaderException) { throw new FormatException($"\"{settings.FullPath}\" holds no JSON data (or is encrypted): it cannot be read."); }   // as Easy Save's reader, on Load and on the Save that merges into the file
    }

    private static void WriteFile(ES3Settings settings, JObject root)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(root.ToString(Formatting.Indented));
        if (settings.compressionType == CompressionType.Gzip)
        {
            using var output = new MemoryStream();
            using (var gz = new GZipStream(output, CompressionLevel.Optimal)) gz.Write(bytes, 0, bytes.Length);
            bytes = output.ToArray();
        }
        if (settings.encryptionType == EncryptionType.AES) bytes = Encrypt(bytes, settings.encryptionPassword);
        var dir = Path.GetDirectoryName(settings.FullPath);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllBytes(settings.FullPath, bytes);
    }

    // AES-128-CBC, key derived from the password with PBKDF2 salted by the random IV stored in the first 16 bytes.
    private static byte[] Encrypt(byte[] data, string password)
    {
        using var aes = Aes.Create();
        aes.GenerateIV();
        aes.Key = DeriveKey(password, aes.IV);
        var cipher = aes.EncryptCbc(data, aes.IV);
        return aes.IV.Concat(cipher).ToArray();
    }

    private static byte[] Decrypt(byte[] data, string password)
    {
        using var aes = Aes.Create();
        var iv = data.Take(16).ToArray();
        aes.Key = DeriveKey(password, iv);
        return aes.DecryptCbc(data.AsSpan(16), iv);
    }

    private static byte[] DeriveKey(string password, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 100, HashAlgorithmName.SHA1, 16);

    // ---- Serialization as Unity/ES3 would: public fields, private [SerializeField] fields, public get/set properties ----
    private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        ContractResolver = new UnityContractResolver(),
    });

    private sealed class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            bool unityStruct = objectType.IsValueType && objectType.Namespace != null && objectType.Namespace.StartsWith("UnityEngine");
            for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute)) || Skipped(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) members.Add(f);
                }
                if (unityStruct) continue;
                foreach (var p in t.GetProperties(flags))
                {
                    if (p.GetIndexParameters().Length > 0 || p.GetMethod?.IsPublic != true || p.SetMethod?.IsPublic != true) continue;
                    if (!Skipped(p.PropertyType) && !p.IsDefined(typeof(JsonIgnoreAttribute))) members.Add(p);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            if (member is FieldInfo) { prop.Readable = true; prop.Writable = true; }
            return prop;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }

        // UnityEngine.Object references (and collections of them) and delegates are not saved.
        private static bool Skipped(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Skipped(t.GetElementType());
            return t.IsGenericType && t.GetGenericArguments().Any(Skipped);
        }
    }
}
