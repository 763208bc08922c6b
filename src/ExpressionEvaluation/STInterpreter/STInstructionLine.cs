/*
 * Walks forward through a list of words. Each Read puts the next word in Word and advances. After
 * the last word, Read clears Word, rewinds to the start and returns false, so a while (Read())
 * loop can run again over the same words.
 */
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class STInstructionLine
    {
        private readonly List<string> _listOfWords;
        private int _nextWordIndex;
        public string Word;

        public int Count
        {
            get { return _listOfWords.Count; }
        }

        public STInstructionLine(IEnumerable<string> listOfWords)
        {
            // Copies the input, so later changes to the caller's sequence don't reach this line.
            _listOfWords = new List<string>(listOfWords);
            _nextWordIndex = 0;
            Word = "";
        }

        /// <summary>
        /// Read checks Count on every call, so words added mid-scan are still reached.
        /// </summary>
        public void Add(string word)
        {
            _listOfWords.Add(word);
        }

        public bool Read()
        {
            if (_nextWordIndex < Count)
            {
                int i = 0;
                // Walks from the start to the current index, so each Read is linear in the word
                // count.
                foreach (var word in _listOfWords)
                {
                    if (_nextWordIndex == i)
                    {
                        Word = word;
                        break;
                    }
                    i++;
                }
                _nextWordIndex++;
                return true;
            }

            // Past the end, rewinding here makes the next Read return the first word again.
            Word = "";
            _nextWordIndex = 0;
            return false;
        }

        public void Restart()
        {
            Word = "";
            _nextWordIndex = 0;
        }
    }
}
