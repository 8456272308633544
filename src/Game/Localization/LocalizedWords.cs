/*
 * Turns a localization text into a key-to-phrase table and answers lookups on it. CreateFromString
 * reads the text one character at a time through a four-state machine: '$' opens a key, a line
 * break ends it, and the next '$' closes the phrase, which may span lines.
 */
using System.Collections.Generic;
using System.Text;

namespace Game.Localization
{
    public class LocalizedWords
    {
        private readonly Dictionary<string, string> phrases;


        public LocalizedWords(Dictionary<string, string> phrases)
        {
            this.phrases = phrases;
        }

        public bool TryGetPhrase(string key, out string phrase)
            => phrases.TryGetValue(key, out phrase);

        public bool HasPhrase(string key)
            => phrases.ContainsKey(key);

        /// <summary>
        /// For "$hi\nHello$" the result maps "hi" to "Hello". Empty text gives an empty table. A
        /// repeated key makes Dictionary.Add throw. A final phrase with no closing '$' is dropped.
        /// </summary>
        public static LocalizedWords CreateFromString(string allText)
        {
            var phrases = new Dictionary<string, string>(256);
            var phraseBuilder = new StringBuilder(128);
            var state = ReadingState.SearchingForStart;
            string currentKey = string.Empty;

            foreach (char c in allText)
            {
                switch (state)
                {
                    case ReadingState.SearchingForStart:
                        if (c == '$')
                        {
                            phraseBuilder.Clear();
                            state = ReadingState.ReadingKey;
                        }
                        break;

                    case ReadingState.ReadingKey:
                        // With "\r\n" the key ends at '\r', and EndingKey then skips the '\n' and
                        // any blank lines.
                        if (c == '\n' || c == '\r')
                        {
                            currentKey = phraseBuilder.ToString();
                            phraseBuilder.Clear();
                            state = ReadingState.EndingKey;
                        }
                        else
                        {
                            phraseBuilder.Append(c);
                        }
                        continue;

                    case ReadingState.EndingKey:
                        if (c == '\n' || c == '\r') continue;
                        // The first character after the breaks is already phrase text, so it is
                        // kept, not skipped.
                        phraseBuilder.Append(c);
                        state = ReadingState.ReadingPhrase;
                        continue;

                    case ReadingState.ReadingPhrase:
                        // Characters between a closing '$' and the next opening one are ignored by
                        // SearchingForStart.
                        if (c == '$')
                        {
                            string phrase = phraseBuilder.ToString();
                            phraseBuilder.Clear();
                            phrases.Add(currentKey, phrase);
                            state = ReadingState.SearchingForStart;
                        }
                        else
                        {
                            phraseBuilder.Append(c);
                        }
                        break;
                }
            }

            return new LocalizedWords(phrases);
        }

        private enum ReadingState
        {
            SearchingForStart, ReadingKey, EndingKey, ReadingPhrase
        }
    }
}
