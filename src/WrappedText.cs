/*
 * Breaks a string into lines no wider than a pixel width, using per-character widths from a GlFont
 * and breaking only at delimiter characters. By default, spaces, '-' and '@' are break points, a
 * space is dropped at a break, and '\n' forces a break.
 */
using UnityEngine;
using System.Collections.Generic;

public class WrappedText {
    private Dictionary<char, int> m_wordDelimiters;
    private Dictionary<char, int> m_wordEndLineDelimiters;
    private Dictionary<char, int> m_wordIgnoredDelimiters;

    public WrappedText() {
        Reset();
    }

    public void Reset() {
        m_wordDelimiters = new Dictionary<char, int>();
        m_wordDelimiters.Add(' ', 0);
        m_wordDelimiters.Add('-', 0);
        m_wordDelimiters.Add('@', 0);

        m_wordIgnoredDelimiters = new Dictionary<char, int>();
        m_wordIgnoredDelimiters.Add(' ', 0);

        m_wordEndLineDelimiters = new Dictionary<char, int>();
        m_wordEndLineDelimiters.Add('\n', 0);
    }

    public void SetWordDelimiters(Dictionary<char, int> wordDelimiters) {
        m_wordDelimiters = wordDelimiters;
    }

    public void SetEndLineDelimiters(Dictionary<char, int> endLineDelimiters) {
        m_wordEndLineDelimiters = endLineDelimiters;
    }

    public List<string> WrapText(string text, GlFont font, int maxLineWidth) {
        // Empty text gives null rather than an empty list.
        if (text.Length == 0) {
            return null;
        }

        List<string> textLines = new List<string>();

        int i = 0;
        int textWidth = 0;
        int lastWordDelim = -1;
        bool endIfString = false;

        do {
            char ch = text[i];
            textWidth += font.GetCharWidth(ch);
            endIfString = (i == text.Length - 1);

            // A newline or the last character forces the width over the limit, so the pending text
            // is emitted as a line right here.
            if (m_wordEndLineDelimiters.ContainsKey(ch) || endIfString) {
                lastWordDelim = i;
                textWidth = maxLineWidth + 1;
            }

            if (textWidth > maxLineWidth && lastWordDelim > -1) {
                // When the overflowing character is a space, the break waits one character, so
                // that space becomes the break point and is dropped.
                if (!m_wordIgnoredDelimiters.ContainsKey(ch) || endIfString) {
                    int delimiterIdx = lastWordDelim + 1;
                    // Example with 10-unit characters and a limit of 30: "ab cd" overflows at 'c',
                    // so the space at index 2 is dropped, "ab" is emitted and scanning restarts on
                    // "cd".
                    if (m_wordIgnoredDelimiters.ContainsKey(text[lastWordDelim]) || 
                        m_wordEndLineDelimiters.ContainsKey(text[lastWordDelim])) {
                        delimiterIdx--;
                    }

                    textLines.Add(text.Substring(0, delimiterIdx)); ;
                    // After a forced break on the last character this leaves an empty string, and
                    // the loop ends because endIfString is already true.
                    text = text.Substring(lastWordDelim + 1);

                    textWidth = 0;
                    lastWordDelim = -1;
                    i = 0;
                    continue;
                }
            }

            if (m_wordDelimiters.ContainsKey(ch)) {
                lastWordDelim = i;
            }

            ++i;
        } while (!endIfString);
        
        return textLines;
    }
}
