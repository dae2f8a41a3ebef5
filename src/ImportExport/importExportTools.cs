/*
 * Helpers for reading delimited import lines: an end-of-data test, a quote-aware splitter, a
 * cleanup of doubled quotes, and quote stripping for media paths. ValidateStringImport chains
 * SplitImportString and ValidateSynonyme for semicolon, tab and comma separators. The comma
 * importer calls EndOfFile first and splits only lines it accepts. Quotes stay in the split
 * fields, so a quoted empty field still reaches callers as two quote characters, and media paths
 * are unquoted with validateMedia.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace PrireLor.ImportExport
{
    class importExportTools
    {
        //----- ist das Ende der Datei erreicht?
        public static bool EndOfFile(string str, char sign)
        {
            // Returns false only for a line worth parsing: non-empty, not starting with the
            // separator, and not starting with two empty quoted fields followed by the separator.
            // Any separator other than the three handled returns true.
            try
            {
                // A null line makes StartsWith throw NullReferenceException, which is caught below
                // and reported as end of file.
                if (sign == ';')
                {
                    if (!str.StartsWith(";") && str.Length > 0 && str != null && str != "" && !str.StartsWith("\"\";\"\";"))
                    { return false; }
                    else { return true; }
                }
                else if (sign == '\t')
                {
                    if (!str.StartsWith("\t") && str.Length > 0 && str != null && str != "" && !str.StartsWith("\"\"\t\"\"\t"))
                    { return false; }
                    else { return true; }
                }
                else if (sign == ',')
                {
                    if (!str.StartsWith(",") && str.Length > 0 && str != null && str != "" && !str.StartsWith("\"\",\"\","))
                    { return false; }
                    else { return true; }
                }
                else { return true; }
            }
            catch (NullReferenceException) { return true; }
        }

        //---- Sonderbehandlung für Strings die Strings im String enthalten z.B.: ""Beispiel""
        //---- erster Schritt: Teile String auf, in Array
        //---- zweiter Schritt: untesuche Array nach ""

        public static String[] ValidateStringImport(string str, char sign)
        {
            // Result for an unsupported separator: a single empty field, which fails a field-count
            // check whenever more than one column is selected.
            String[] valString = new String[1];
            valString[0] = "";

            if (sign == ';') { return ValidateSynonyme(SplitImportString(str, sign)); }
            else if (sign == '\t') { return ValidateSynonyme(SplitImportString(str, sign)); }
            else if (sign == ',') { return ValidateSynonyme(SplitImportString(str, sign)); }
            else { return valString; }
        }

        //----- teilt alt importierten String anhand von tab-stopps, komma's oder
        //----- semicolon's
        public static String[] SplitImportString(string str, char sign)
        {
            // squote counts quotes since the field start, rising on an opening quote and falling
            // on a closing one. anfang marks that the last quote closed a part, wort that text or
            // a quoted separator followed, hatzeichen that the field has had a closing quote, and
            // fieldStart is where the current field begins.
            int squote = 0;
            bool anfang = false;
            bool wort = false;
            bool hatzeichen=false;
            int fieldStart = 0;

            int laenge = str.Length - 1;

            ArrayList word_ar = new ArrayList();
            for (int i = 0; i <= laenge; i++)
            {

                if (str[i] == '\"')
                {
                    // A quote counts up when neither text nor a closing quote precedes it, or when
                    // text follows a closing quote; otherwise it counts down. Trace for a field
                    // holding a quoted a,b then a comma and c: the first quote gives 1, the inner
                    // comma is kept while the count is odd, the quote after b gives 0, and the
                    // next comma splits. Two quotes in a row at a field's start both count up,
                    // giving 2.
                    if ( (!wort && !anfang) || ((wort && anfang) && (wort != false))  )
                        {squote++; anfang = false; wort = false;}
                    else { squote--; anfang = true;wort = false; hatzeichen=true;}

                }
                else if ((str[i] == sign))
                {
                    // An even quote count closes the field, also one ending in a doubled quote.
                    if ((squote % 2 == 0) || (!anfang && !wort&&!hatzeichen))
                    {
                        anfang = false; wort = false;hatzeichen=false;
                        try
                        {
                            // The field keeps its quotes; only the separator is dropped.
                            word_ar.Add(str.Substring(fieldStart, i - fieldStart));
                        }
                        catch (ArgumentOutOfRangeException ex)
                        {
                            ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                            exception.Show();
                        }
                        // The next field starts after the separator, with the quote count reset.
                        fieldStart = i + 1;
                        squote = 0;
                    }
                    else {wort = true;}
                }
                else 
                    {
                    wort = true;
                }
            }

            try
            {
                // The text after the last splitting separator is always added, so n splitting
                // separators give n + 1 fields. An empty line gives one empty field, and a
                // trailing separator gives a final empty field.
                word_ar.Add(str.Substring(fieldStart));
            }
            catch (ArgumentOutOfRangeException ex)
            {
                ErrorHandler exception = new ErrorHandler(ex.Message, ex.StackTrace);
                exception.Show();
            }
            
            string[] word = new String[word_ar.Count];
            for (int i = 0; i < word_ar.Count; i++)
            { word[i] = word_ar[i].ToString(); }

            return word;
        }

        //---- ersetzt ""Beispiel"" durch "Beispiel" 
        private static string[] ValidateSynonyme(String[] str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                // Fields of two characters or fewer stay unchanged, so a quoted empty field is
                // still a quote pair for the caller to test. Longer fields collapse runs of four,
                // then three, then two quotes into one. Running the two-quote pass first would
                // turn four quotes into two instead of one. The array is changed in place and
                // returned.
                if (str[i].Length > 2)
                {
                   //-------- ersetze """" durch "
                   if (str[i].Contains("\"\"\"\""))
                   {
                       str[i] = str[i].Replace("\"\"\"\"", "\"");
                   }

                   //-------- ersetze """ durch "
                    if (str[i].Contains("\"\"\""))
                    {
                        str[i] = str[i].Replace("\"\"\"", "\"");
                    }

                    //-------- ersetze "" durch "
                    if (str[i].Contains("\"\""))
                    {
                        str[i] = str[i].Replace("\"\"", "\"");
                    }
                }
            }
            return str;
         }


        //-------- mediendatei hat zur anzeige quotes. diese dürfen für die verarbeitung nicht
        //-------- vorhanden sein

        public static string validateMedia(string str)
        {
            // Removes one leading and one trailing quote; a path with only one of them loses just
            // that quote. A lone quote fails Length > 1 and reaches the else branch, where
            // Substring(1, 0) returns an empty string.
            if (str.StartsWith("\""))
            {
                if (str.EndsWith("\"") && str.Length > 1)
                {
                    return str.Substring(1, str.Length -2);
                }
                else 
                {
                    return str.Substring(1, str.Length - 1);
                }
            }
            else if (str.EndsWith("\""))
            {
                return str.Substring(0, str.Length - 1);
            }
            else
            {
                return str;
            }
        
        }

        //--------- Kommas in Texten betreffen die Struktur. für die Ausgabe müssen sie durch
        //--------- ~ Komma ~ ersetzt werden um getrennt zu werden
        public static string ValidateString(string str)
        {
            return Tools.Comma(str);
        }
    }
}
