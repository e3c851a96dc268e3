/*
 * Holds the localisation tables, where each PXLanguage maps text keys to LanguagePair entries.
 * Intl loads every language from the JSON files in the Intl folder under streaming assets, tracks
 * the current language, answers lookups with a caller-supplied default, and saves the languages
 * back to the same files. SetUp prepares an OpenAI chat conversation primed with translation
 * examples, which IntlInstance uses to fill in entries. Init must run before Set, Get or Save, and
 * Set must pick a language before Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OpenAI_API;
using OpenAI_API.Chat;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using Environment = System.Environment;

namespace JALMEFEN.Language
{
    [System.Serializable]
    public class PXLanguage
    {
        [SerializeField]
        public string id;
        [SerializeField]
        public string name;
        [SerializeField]
        public string label;

        /// <summary>
        /// Keyed by text key; only the three-argument constructor creates it, and the parameterless
        /// one leaves it null.
        /// </summary>
        public Dictionary<string, LanguagePair> data;

        public PXLanguage()
        {
            
        }
        
        public PXLanguage(string id, string name, string label)
        {
            this.id = id;
            this.name = name;
            this.label = label;
            this.data = new Dictionary<string, LanguagePair>();
        }
    }

    [System.Serializable]
    public class LanguagePair
    {
        [SerializeField]
        public string text;
        /// <summary>
        /// True when the text came from machine translation; the translation routines overwrite an
        /// entry only when it is missing or has this flag set.
        /// </summary>
        [SerializeField]
        public bool auto;

        public LanguagePair()
        {
            
        }
        
        public LanguagePair(string text, bool auto)
        {
            this.text = text;
            this.auto = auto;
        }
    }

    public static class Intl
    {
        public const string MainLanguageID = "en";

        public static PXLanguage MainLanguage;

        /// <summary>
        /// When true, Get returns the default instead of a stored translation whose main-language
        /// text no longer matches that default.
        /// </summary>
        public static bool translate;
        
        public static IntlInstance instance;
        
        public static List<PXLanguage> languages;

        public static PXLanguage currentLanguage;

        public static event Action OnLanguageChange; 

        private static OpenAIAPI api;
        
        public static Conversation chat;
        
        private static string token;

        public static string path;

        // Where the OpenAI client and Google's translate endpoint are reached (the real services unless set).
        public static string apiUrlFormat = "https://api.openai.com/{0}/{1}";
        public static string googleUrl = "https://translate.googleapis.com";
        
        // Creates a list of all Languages
        public static void Init()
        {
            languages = new List<PXLanguage>();
            
            try
            {
                path = Application.streamingAssetsPath + "/Intl";
            
                DirectoryInfo info = new DirectoryInfo(path);
                FileInfo[] fileInfo = info.GetFiles("*.json");
                foreach (FileInfo file in fileInfo)
                {
                    // The key is the file name up to its first dot, so zh-CN.json loads under
                    // zh-CN. Save names files after each language id, so ids and file names must
                    // match for a load and save round trip.
                    string key = file.Name.Split('.')[0];

                    languages.Add(ES3.Load<PXLanguage>(key, file.FullName, new ES3Settings(ES3.EncryptionType.None, ES3.CompressionType.None)));
                }

                // Stays null unless a file loads with the id en; Get reads it for every key the
                // current language holds.
                MainLanguage = languages.Find(l => l.id.Equals(MainLanguageID));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public static void SetUp()
        {
            var appdataMyGames =
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/");
            appdataMyGames += "/My Games/GartaRel/Token.json";
            
            // The API token comes from a JSON file under the user's Documents folder, not from the
            // game's assets.
            token = ES3.Load<IntlData>("Token", appdataMyGames, new ES3Settings(ES3.EncryptionType.None, ES3.CompressionType.None)).token;
            
            api = new OpenAIAPI(new APIAuthentication(token)) { ApiUrlFormat = apiUrlFormat };
            
            chat = api.Chat.CreateConversation();
            
            // The system message and the example pairs after it show the model the request format
            // AddGPTRoutine sends and how text in braces is kept unchanged.
            chat.AppendSystemMessage("You are a translator for a game, and responds only with the translation. Do not translate or change anything that is inside brackets {}.");

            chat.AppendUserInput("'Parking Spot' do Inglês para Português");
            chat.AppendExampleChatbotOutput("Vaga de Estacionamento");
            chat.AppendUserInput("'Enchanted Sword {x}' do Inglês para Japonês");
            chat.AppendExampleChatbotOutput("魔法の剣 {x}");
            chat.AppendUserInput("'Enchanted Sword {faithDescription}' do Inglês para Português");
            chat.AppendExampleChatbotOutput("Espada Encantada {faithDescription}");
            chat.AppendUserInput("'{necromancers} weapons, summon {allies}' do Inglês para Português");
            chat.AppendExampleChatbotOutput("armas de {necromancers}, evoca {allies}");
            chat.AppendUserInput("'{priests} weapons have a {curChance} chance to cast {smite}' do Inglês para Português");
            chat.AppendExampleChatbotOutput("armas de {priests} têm uma chance de {curChance} de conjurar {smite}");
            chat.AppendUserInput("'{priests} Priests' do Inglês para Português");
            chat.AppendExampleChatbotOutput("{priests} Sacerdotes");
        }
        
        public static void Clean()
        {
            languages?.Clear();
            currentLanguage = null;
        }

        /// <summary>
        /// Unknown ids are ignored and OnLanguageChange is not raised, so listeners only hear about
        /// real switches.
        /// </summary>
        public static void Set(string languageID)
        {
            PXLanguage pair = languages.Find(l => l.id.Equals(languageID));
            if (pair == null)
            {
                return;
            }

            currentLanguage = pair;
            
            OnLanguageChange?.Invoke();
        }

        public static string Get(string key, string def, bool gpt = true)
        {
            // Example with translate on: if the main text is Sword and def is Sword, the stored
            // translation is returned; if def is Great Sword, Great Sword is returned, which marks
            // the entry as stale. With translate off the stored text always wins, and a missing
            // key always gives def.
            if (currentLanguage.data.TryGetValue(key, out var value))
            {
                var fallback = MainLanguage.data[key].text;
                
                // If translating we always want the def value, so we know it has to be updated. else, keep going on whatever we have on the text
                if (translate && fallback == def)
                {
                    return value.text;
                }

                if (!translate)
                {
                    return value.text;
                }
            }
            
            return def;
        }
        
        public static void Save()
        {
            foreach (var language in languages)
            {
                ESLanguageSave(language);
            }
        }

        private static void ESLanguageSave(PXLanguage pxLanguage)
        {
            // Uses the language id as both the ES3 key and the file name, which matches how Init
            // derives keys.
            ES3.Save(pxLanguage.id, pxLanguage, path + "/" + pxLanguage.id + ".json", ES3Settings.defaultSettings);
        }

    }
}
