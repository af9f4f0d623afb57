// Stand-in for the host's task context: one lives for a whole task and holds its variables,
// datasets and open sessions; it encrypts step secrets with the action's passphrase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using AutoMate.Plugins.Types;

namespace AutoMate.Plugins
{
    public class ContextInfo
    {
        public ActionInfo Action { get; set; }
    }

    public interface IContext
    {
        ContextInfo Info { get; }
        string Encrypt(string text);
        string Decrypt(string cipherText);
        void SetVariable(string name, object value);
        void SetDataset(string name, DataSet dataset);
        void AddSession(string name, object session);
        object GetSession(string name);
        void RemoveSession(string name);
    }

    public class TaskContext : IContext
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("task-context-salt");
        private readonly Dictionary<string, object> sessions = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public TaskContext(ActionInfo action)
        {
            Info = new ContextInfo { Action = action };
            Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Datasets = new Dictionary<string, DataSet>(StringComparer.OrdinalIgnoreCase);
            StepOutputs = new List<string>();
        }

        public ContextInfo Info { get; private set; }
        public Dictionary<string, object> Variables { get; private set; }
        public Dictionary<string, DataSet> Datasets { get; private set; }

        /// <summary>The names of the variables and datasets set since the runner last cleared it.</summary>
        public List<string> StepOutputs { get; private set; }

        public void SetVariable(string name, object value)
        {
            Variables[name] = value;
            StepOutputs.Add(name);
        }

        public void SetDataset(string name, DataSet dataset)
        {
            Datasets[name] = dataset;
            StepOutputs.Add(name);
        }

        public void AddSession(string name, object session)
        {
            if (sessions.ContainsKey(name)) throw new SessionInUseException(name);
            sessions[name] = session;
        }

        public object GetSession(string name)
        {
            object session;
            if (!sessions.TryGetValue(name, out session)) throw new SessionNotFoundException(name);
            return session;
        }

        public void RemoveSession(string name)
        {
            if (!sessions.Remove(name)) throw new SessionNotFoundException(name);
        }

        public string Encrypt(string text)
        {
            using (var aes = CreateCipher())
            using (var output = new MemoryStream())
            {
                aes.GenerateIV();
                output.Write(aes.IV, 0, aes.IV.Length);
                using (var stream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = CreateCipher())
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private Aes CreateCipher()
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(Info.Action.CryptPassphrase, Salt, 10000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
