/*
 * Parses CSV text one character at a time and hands each record to a callback as a list of fields,
 * along with a zero-based line index and the unchanged hardCodedValues flag. Double quotes group
 * commas and newlines into one field, and a doubled quote inside quotes yields one literal quote.
 * Carriage returns are dropped everywhere, even inside quotes. The same list instance is cleared
 * after each callback, so a reader must copy it to keep the fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public class fgCSVReader
{
    public delegate void ReadLineDelegate(int line_index, List<string> line, bool hardCodedValues);

    public static void LoadFromFile(string file_name, ReadLineDelegate line_reader, bool hardCodedValues)
    {
        LoadFromString(File.ReadAllText(file_name), line_reader, hardCodedValues);
    }

    public static void LoadFromString(string file_contents, ReadLineDelegate line_reader, bool hardCodedValues)
    {
        int char_count = file_contents.Length;
        int position = 0;

        List<string> cur_line = new List<string>();
        int line_index = 0;

        StringBuilder sb = new StringBuilder(string.Empty);

        bool in_quotes = false;
        while (position < char_count)
        {
            char c = file_contents[position++];
            switch (c)
            {
                case '"':
                    if (!in_quotes)
                    {
                        in_quotes = true;
                    }
                    else
                    {
                        // A closing quote as the very last character jumps to the comma case. That
                        // case emits the field and the record, since position equals char_count
                        // there.
                        if (position == char_count)
                        {
                            in_quotes = false;
                            goto case ',';
                        }
                        // Inside quotes, two quotes in a row become one literal quote, so the
                        // input "x""y" yields the field x"y.
                        if (file_contents[position] == '"')
                        {
                            sb.Append("\"");
                            position++;
                        }
                        else
                        {
                            in_quotes = false;
                        }
                    }
                    break;
                case '\r':
                    
                    break;
                case ',':
                case '\n':
                    if(in_quotes)
                    {
                        sb.Append(c);
                    }
                    else
                    {
                        cur_line.Add(sb.ToString());
                        sb.Length = 0;

                        // A comma as the final character also ends the record, so a,b, yields only
                        // the fields a and b, with no empty trailing field.
                        if(c == '\n' || position == char_count)
                        {
                            line_reader(line_index++, cur_line, hardCodedValues);
                            cur_line.Clear();
                        }
                    }
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }

        // This flushes a last line that has no newline. Text ending in a newline leaves both the
        // builder and the list empty, so no blank record is added.
        if (sb.Length > 0 || cur_line.Count > 0)
        {
            cur_line.Add(sb.ToString());
            line_reader(line_index++, cur_line, hardCodedValues);
            cur_line.Clear();
        }
    }
}
