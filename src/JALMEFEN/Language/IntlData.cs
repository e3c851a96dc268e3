/*
 * Runs localisation upkeep. IntlInstance is a persistent singleton that loads the language tables
 * on wake and queues keys that need translating. It runs one coroutine per source, OpenAI chat or
 * Google translate, and each coroutine drains its own queue. Both routines store the default text
 * in the main language and a machine translation in every other language, leave entries that have
 * auto cleared untouched, and then save. Helpers bake, clear and save the tables, export the main
 * language to a tab-separated file, and import three languages from one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OpenAI_API;
using OpenAI_API.Chat;
using JALMEFEN.Language;
using UnityEngine;
using UnityEngine.Networking;

namespace JALMEFEN.Language
{
    [System.Serializable]
    public class IntlData
    {
        /// <summary>
        /// The only field Intl.SetUp reads from the token file.
        /// </summary>
        public string token;
    }

    [System.Serializable]
    public class IntlPair
    {
        public string id;
        public string fallback;
    }

    public class IntlInstance : MonoBehaviour
    {
        [SerializeField] private bool translate;

        [HideInInspector]
        public bool gptRunning;
        [HideInInspector]
        public bool translatorRunning;

        private static IntlInstance _instance;

        private System.Collections.Generic.Dictionary<string, string> _gptQueue = new();
        private System.Collections.Generic.Dictionary<string, string> _translatorQueue = new();
        /// <summary>
        /// Static, so it outlives any one instance; when it is set, Awake skips reloading the
        /// tables.
        /// </summary>
        private static bool _baked;

        private void Bake()
        {
            Intl.Init();
            _baked = true;
        }

        private void Clean()
        {
            Intl.Clean();
            _baked = false;
        }
        
        private void Save()
        {
            Intl.Save();
        }

        #region Export/Import
        
        private void ExportCSV()
        {
            foreach (var datum in Intl.MainLanguage.data)
            {
                // Each entry becomes the key, a tab, then the text with trailing whitespace
                // trimmed and newlines written as <br>, one entry per line.
                WriteCSV(Intl.path + "/" + Intl.MainLanguage.id + ".csv", datum.Key + "\t" + datum.Value.text.TrimEnd().Replace("\n", "<br>"));
            }
        }

        private void ImportCSV()
        {
            // Each line needs exactly five tab-separated columns: the key, then column 2 for
            // zh-CN, 3 for ja and 4 for ko; column 1 is not read. The ja, ko and zh-CN languages
            // must all be loaded.
            var pathToFile = "Assets/Translation.tsv";
            
            if (!File.Exists(pathToFile)) return;

            string[] lines = File.ReadAllLines(pathToFile);

            PXLanguage ptLanguage = Intl.languages.FirstOrDefault(l => l.id == "ja");
            
            PXLanguage esLanguage = Intl.languages.FirstOrDefault(l => l.id == "ko");
            
            PXLanguage cnLanguage = Intl.languages.FirstOrDefault(l => l.id == "zh-CN");


            foreach (string line in lines)
            {
                string[] columns = line.Split('\t');
                if (columns.Length == 5)
                {
                    var key = columns[0];
                    
                    // Imported entries get auto false, so later machine translation leaves them
                    // alone.
                    ptLanguage.data[key] = new LanguagePair(columns[3], false); // JP
                    esLanguage.data[key] = new LanguagePair(columns[4], false); // KR
                    cnLanguage.data[key] = new LanguagePair(columns[2], false);
                }
                else
                {
                    Debug.LogWarning("Número incorreto de colunas na linha: " + line);
                }
            }

            Intl.Save();
        }
        
        private void WriteCSV(string path, string line)
        {
            StreamWriter writer;
            // Appends when the file exists, so exporting twice repeats every line; the writer is
            // opened and closed for each line.
            if (File.Exists(path))
            {
                writer = File.AppendText(path);
            }
            else
            {
                writer = new StreamWriter(path);
            }

            writer.WriteLine(line);
            writer.Close();
        }
        #endregion
        
        private void Awake()
        {
            // Only the first instance stays; copies destroy themselves before touching Intl.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            
            DontDestroyOnLoad(gameObject);
            
            Intl.translate = translate;
            Intl.instance = this;

            if (_baked)
            {
                return;
            }
            
            Intl.Init();
        }
        
        public void Add(string key, string def, bool gpt = true)
        {
            if (gpt)
            {
                // TryAdd ignores a key that is already waiting and keeps its first default.
                _gptQueue.TryAdd(key, def);
            }
            else
            {
                _translatorQueue.TryAdd(key, def);
            }

            // A running routine checks its queue count on each pass, so it will pick up this key
            // without a second routine being started.
            if ((gpt && gptRunning) || (!gpt && translatorRunning)) return;
            
            if (gpt)
            {
                StartCoroutine(AddGPTRoutine());
            }
            else
            {
                StartCoroutine(AddTranslatorRoutine());
            }
        }

        private System.Collections.IEnumerator AddGPTRoutine()
        {
            gptRunning = true;
            if (Intl.chat == null) Intl.SetUp();

            while (_gptQueue.Count > 0)
            {
                // Takes whichever entry the dictionary yields first; the entry stays queued until
                // every language has been handled.
                var pair = _gptQueue.First();
                var key = pair.Key;
                var def = pair.Value;
                Debug.Log("Start GPT: " + key);

                foreach (var language in Intl.languages)
                {
                    if (language.id.Equals(Intl.MainLanguageID))
                    {
                        // Main language has the priority
                        try
                        {
                            // Add throws on an existing key and the catch overwrites it, so the
                            // main language always ends up holding def.
                            language.data.Add(key, new LanguagePair(def, false));
                        }
                        catch (Exception)
                        {
                            language.data[key] = new LanguagePair(def, false);
                        }
                        
                        continue;
                    }
                    
                    // Follows the phrasing of the example turns set up in Intl.SetUp, using the
                    // language label as the target.
                    string message = "'" + def + "' do Inglês para " + language.label;

                    bool retry;
                    do
                    {
                        Intl.chat.AppendUserInput(message);
                        var task = Intl.chat.GetResponseFromChatbotAsync();
                        // Yields one frame at a time until the request finishes, so the game keeps
                        // running.
                        while (!task.IsCompleted)
                        {
                            yield return 0;
                        }

                        string answer = "";

                        try
                        {
                            answer = task.Result;
                            retry = false;
                        }
                        catch (Exception)
                        {
                            // Any failure rebuilds the conversation and continue jumps to the loop
                            // test, so the same message is retried with no limit.
                            Intl.SetUp();
                            retry = true;
                            continue;
                        }

                        // Removes any parenthesised text and trailing whitespace from the reply.
                        answer = ReplaceGPT(answer);

                        try
                        {
                            language.data.Add(key, new LanguagePair(answer, true));
                        }
                        catch (Exception)
                        {
                            // An existing entry is replaced only when it was machine-made; manual
                            // text stays.
                            if (language.data[key].auto)
                            {
                                language.data[key] = new LanguagePair(answer, true);
                            }
                        }
                    } while (retry);
                }

                Debug.Log("Finishing GPT: " + key);
                
                _gptQueue.Remove(key);
                // Saving after each key keeps finished translations if the routine stops partway.
                Intl.Save();
            }
            
            Intl.Save();

            gptRunning = false;
        }
        
        private System.Collections.IEnumerator AddTranslatorRoutine()
        {
            translatorRunning = true;

            while (_translatorQueue.Count > 0)
            {
                var pair = _translatorQueue.First();
                var key = pair.Key;
                var def = pair.Value;
                Debug.Log("Start Google: " + key);

                foreach (var language in Intl.languages)
                {
                    if (language.id.Equals(Intl.MainLanguageID))
                    {
                        language.data[key] = new LanguagePair(def, false);
                        continue;
                    }
                    
                    // Periods are swapped for ^ before sending and swapped back in the answer; the
                    // source is fixed to English and the target is the language id.
                    string url = $"{Intl.googleUrl}/translate_a/single?client=gtx&sl=en&tl={language.id}&dt=t&q={UnityWebRequest.EscapeURL(def.Replace('.', '^'))}";

                    using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
                    {
                        yield return webRequest.SendWebRequest();

                        // On error this language gets nothing stored for the key.
                        if (string.IsNullOrEmpty(webRequest.error))
                        {
                            string json = webRequest.downloadHandler.text;

                            string answer;
                    
                            // Drops the response's first four characters and keeps what follows up
                            // to the next double quote as the translation.
                            answer = json.Substring(4, json.Length - 4);

                            answer = GetUntilOrEmpty(answer, "\"");
                            
                            if (!language.data.ContainsKey(key) || language.data[key].auto)
                            {
                                language.data[key] = new LanguagePair(answer.Replace('^', '.'), true);
                            }
                        }
                    }
                }

                Debug.Log("Finishing Goggle: " + key);
                
                // Unlike the GPT routine, saving waits until the whole queue is drained.
                _translatorQueue.Remove(key);
            }
            
            Intl.Save();

            translatorRunning = false;
        }

        private string ReplaceGPT(string input)
        {
            // Example: 'Espada (Sword) ' loses the bracketed part and the trailing spaces, giving
            // 'Espada'.
            string pattern = @"\([^)]*\)";
            return Regex.Replace(input, pattern, "").TrimEnd();
        }
        
        private static string GetUntilOrEmpty(string text, string stopAt = "-")
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                // A stop string at index 0 gives empty, as does a missing stop string or blank
                // text.
                if (charLocation > 0)
                {
                    return text.Substring(0, charLocation);
                }
            }

            return String.Empty;
        }
    }
}
