// Stand-in for BayatGames Save Game Free: SaveGame.Save/Load of files under the save path, a JSON
// serializer of fields (dictionaries too) and a password encoder that really encrypts (AES).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BayatGames.SaveGameFree.Encoders;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;

namespace BayatGames.SaveGameFree.Serializers
{
    public interface ISaveGameSerializer
    {
        void Serialize<T>(T obj, Stream stream, Encoding encoding);
        T Deserialize<T>(Stream stream, Encoding encoding);
    }

    public class SaveGameJsonSerializer : ISaveGameSerializer
    {
        public void Serialize<T>(T obj, Stream stream, Encoding encoding)
        {
            var bytes = encoding.GetBytes(FieldJson.Write(obj, true));
            stream.Write(bytes, 0, bytes.Length);
        }

        public T Deserialize<T>(Stream stream, Encoding encoding)
        {
            using (var reader = new StreamReader(stream, encoding)) return (T)FieldJson.Read(reader.ReadToEnd(), typeof(T));
        }
    }
}

namespace BayatGames.SaveGameFree.Encoders
{
    public interface ISaveGameEncoder
    {
        string Encode(string input, string password);
        string Decode(string input, string password);
    }

    public class SaveGameSimpleEncoder : ISaveGameEncoder
    {
        static byte[] Key(string password, byte[] salt) { return Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, 10000, HashAlgorithmName.SHA256, 32); }

        public string Encode(string input, string password)
        {
            using (var aes = Aes.Create())
            {
                var salt = RandomNumberGenerator.GetBytes(16);
                aes.Key = Key(password, salt);
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(input), aes.IV);
                var all = new byte[32 + cipher.Length];
                salt.CopyTo(all, 0);
                aes.IV.CopyTo(all, 16);
                cipher.CopyTo(all, 32);
                return Convert.ToBase64String(all);
            }
        }

        public string Decode(string input, string password)
        {
            var all = Convert.FromBase64String(input);
            using (var aes = Aes.Create())
            {
                aes.Key = Key(password, all.AsSpan(0, 16).ToArray());
                return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(32).ToArray(), all.AsSpan(16, 16).ToArray()));
            }
        }
    }
}

namespace BayatGames.SaveGameFree
{
    public enum SaveGamePath { PersistentDataPath, DataPath }

    public static class SaveGame
    {
        public static ISaveGameSerializer Serializer = new SaveGameJsonSerializer();
        public static ISaveGameEncoder Encoder = new SaveGameSimpleEncoder();
        public static Encoding DefaultEncoding = Encoding.UTF8;

        static string FilePath(string identifier, SaveGamePath savePath)
        {
            return Path.Combine(savePath == SaveGamePath.PersistentDataPath ? Application.persistentDataPath : Application.dataPath, identifier);
        }

        public static void Save<T>(string identifier, T obj, bool encode, string password, ISaveGameSerializer serializer, ISaveGameEncoder encoder, Encoding encoding, SaveGamePath savePath)
        {
            string path = FilePath(identifier, savePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(obj, stream, encoding);
                string data = encoding.GetString(stream.ToArray());
                File.WriteAllText(path, encode ? encoder.Encode(data, password) : data, encoding);
            }
        }

        public static T Load<T>(string identifier, T defaultValue, bool encode, string password, ISaveGameSerializer serializer, ISaveGameEncoder encoder, Encoding encoding, SaveGamePath savePath)
        {
            string path = FilePath(identifier, savePath);
            if (!File.Exists(path)) return defaultValue;
            string data = File.ReadAllText(path, encoding);
            if (encode) data = encoder.Decode(data, password);
            using (var stream = new MemoryStream(encoding.GetBytes(data))) return serializer.Deserialize<T>(stream, encoding);
        }
    }
}
