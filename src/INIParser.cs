/*
 * Parses an INI-style text stream into a table of sections, each mapping upper-cased parameter
 * names to trimmed string values, and reads typed values back from that table. The table is
 * rebuilt from the whole stream whenever a stream is supplied, through the constructor or
 * WorkStream. The SetValue overloads append raw lines to the stream without touching the table, so
 * appended data is seen only after the stream is assigned again. Port numbers are pulled out of
 * section names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SerialServerManager
{
    class INIParser
    {
        //Divider markers
        private readonly string _sectionSeparator1 = "[";
        private readonly string _sectionSeparator2 = "]";
        private readonly string _commentIndicator = ";";
        private readonly string _parameterSeparator = "=";
        private readonly string _stringSeparator1 = "\r\n";
        private readonly string _stringSeparator2 = "\n";
        private readonly string _portSection = "Port";

        //Source Inf data stream
        private Stream _dataStream;

        //Dictionary contains Sections and its params
        private Dictionary<string, Dictionary<string, string>> _finalDictonary;

        /// <summary>
        /// Assigning a stream discards the old table and reparses at once, so the stream must be
        /// readable and seekable at that moment.
        /// </summary>
        public Stream WorkStream { set { _dataStream = value; _finalDictonary = null; InitializeDictionary(); } }

        /// <summary>
        /// Leaves the table null, so PortsNumberList throws until WorkStream is set.
        /// </summary>
        public INIParser()
        {
            _dataStream = null;
            _finalDictonary = null;
        }

        public  INIParser(Stream workStream)
        {
            _dataStream = workStream;
            _finalDictonary = null;
            InitializeDictionary();
        }
           

        //Initialize params dictionary
        private void InitializeDictionary()
        {
           
            _finalDictonary = new Dictionary<string, Dictionary<string, string>>();

            StreamReader sr = new StreamReader(_dataStream);
            // Rewinding before the first read makes the parse cover the whole stream even after
            // appends left the position at the end.
            _dataStream.Position = 0;

            string d = sr.ReadToEnd();
            if(d!= null)
            {
                d = d.Trim();
                string[] separators= {_sectionSeparator1, _sectionSeparator2};
               
                //Divide input data string using section markers( [, ] )result string is pair:{"Section1","param1 .. paramN ", "Section2","param1 .. paramN" ..and so* 
                string[] sectionListArray = d.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                

                // Split leaves alternating name and body pieces:
                // "[General]\r\nA=1\r\n[Port1]\r\nB=2" gives "General", "\r\nA=1\r\n", "Port1",
                // "\r\nB=2", read as pairs at 0 and 2; a last piece without a partner is dropped.
                // A piece starting with ";" or equal to a bare line break hits the else branch's
                // i--, so the loop moves one step and realigns: in ";x\r\n[General]\r\nA=1" the
                // comment piece is skipped and "General" pairs with "\r\nA=1".
                for (int i = 0; i < sectionListArray.Length - 1; i += 2)
                {
                    //Don't using data from section commented with ";" and commentary strings
                    if (!sectionListArray[i].StartsWith(_commentIndicator) && sectionListArray[i] != _stringSeparator1)
                    {
                        string sectionName = null;

                        //sectionListArray[i] contains string with text:"[sectionName]; Additional text". We need to extraxt section name from this string
                        if (sectionListArray[i].Contains(_sectionSeparator1) && sectionListArray[i].Contains(_sectionSeparator2))
                        {
                            sectionName = sectionListArray[i].Substring(1, sectionListArray[i].Length - 2);
                        }
                        //This code running for Port section, wich haven't [] markers and haven't own param structure
                        else
                        {
                            // Names are trimmed but keep their case, so later section lookups are
                            // case-sensitive.
                            sectionName = sectionListArray[i].Trim();
                        }
                        
                        //sectionListArray[i+1] contains strings with "parameterName1 = parameter1 Value", "ParameterName2 = ParameterValue 2"
                        string parametersListString = sectionListArray[i + 1].Trim();

                        //Find and add parameters in current section
                        Dictionary<string, string> dictParam = new Dictionary<string, string>();
                        string[] separator2 = {_stringSeparator1, _stringSeparator2};
                        string[] paramValue = parametersListString.Split(separator2, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < paramValue.Length; j++)
                        {
                            //Don't using data from section commented with ";" and commentary strings
                            if (!paramValue[j].StartsWith(_commentIndicator))
                            {
                                string[] separator3 = { _parameterSeparator };
                                // Only the first "=" separates the name; a value may hold "=".
                                string[] paramValue2 = paramValue[j].Split(separator3, 2, StringSplitOptions.None);
                                try
                                {
                                    // Names are trimmed and upper-cased, values only trimmed. A
                                    // line without "=" yields one piece, so indexing [1] throws
                                    // and the catch drops the line; a repeated name throws on Add
                                    // and the first value is kept.
                                    dictParam.Add(paramValue2[0].Trim().ToUpper(), paramValue2[1].Trim());
                                }
                                catch
                                {
                                }
                            }
                        }

                        try
                        {
                            // A repeated section name makes Add throw; the catch keeps the first
                            // section's parameters and discards the later ones.
                            _finalDictonary.Add(sectionName, dictParam);
                        }
                        catch
                        {
                        }
                        
                    }
                    else
                        i--;

                }
            }
        }

        public List<int> PortsNumberList
        {
            get
            {
                List<int> resultList = new List<int>();

                if (_finalDictonary == null)
                    throw new INIParserException(INIParserException.RETURN_CODE_STREAM_NOT_INITIALIZED);

                string[] keysArray = new string[_finalDictonary.Keys.Count];
                _finalDictonary.Keys.CopyTo(keysArray, 0);

                foreach (string item in keysArray)
                {
                    // Every "PORT" in the upper-cased name is removed, so "Port1" and "port1" both
                    // give 1, which the Contains check adds once; "General" leaves no leading
                    // digits and TryParse skips it.
                    string portStr = item.ToUpper().Replace(_portSection.ToUpper(), "");
                    portStr = portStr.Trim();
                    // Only the leading digits are kept, so "Port12_Serial" yields 12.
                    portStr = new string(portStr.TakeWhile(char.IsDigit).ToArray());
                    int num;
                    if (Int32.TryParse(portStr, out num) == true)
                        if (resultList.Contains(num) == false)
                            resultList.Add(num);
                }

                // The numbers follow the table's key enumeration and are not sorted.
                return resultList;
            }
        }

        /// <summary>
        /// Accepts a section name with or without brackets; the section match is case-sensitive
        /// while the parameter name is upper-cased to match stored keys. A missing section or
        /// parameter throws INIParserException with the matching code instead of returning null.
        /// </summary>
        public string GetStringValue(string sectionName, string paramName)
        {
            string value = null;

            Dictionary<string, string> resultDictionary = null;

            //Erase marks '[' and ']'
            if (sectionName.StartsWith(_sectionSeparator1) && sectionName.EndsWith(_sectionSeparator2))
                sectionName = sectionName.Substring(1, sectionName.Length - 2);

            if (_finalDictonary.TryGetValue(sectionName, out resultDictionary))
            {
                if (resultDictionary.TryGetValue(paramName.ToUpper(), out value))
                { 
                    return value;
                }
                else
                    throw new INIParserException(INIParserException.RETURN_CODE_PARAMETER_NOT_FOUND, paramName, sectionName);
            }
            else
                throw new INIParserException(INIParserException.RETURN_CODE_SECTION_NOT_FOUND,  sectionName);    
            
        }

        /// <summary>
        /// Differs from GetStringValue only for a missing parameter, which returns false; a missing
        /// section still throws.
        /// </summary>
        private bool TryGetStringValue(string sectionName, string paramName, out string value)
        {
            value = null;

            Dictionary<string, string> resultDictionary = null;

            //Erase marks '[' and ']'
            if (sectionName.StartsWith(_sectionSeparator1) && sectionName.EndsWith(_sectionSeparator2))
                sectionName = sectionName.Substring(1, sectionName.Length - 2);

            if (_finalDictonary.TryGetValue(sectionName, out resultDictionary))
            {
                if (resultDictionary.TryGetValue(paramName.ToUpper(), out value))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                throw new INIParserException(INIParserException.RETURN_CODE_SECTION_NOT_FOUND, sectionName);

        }
 
        /// <summary>
        /// Parse errors pass through: a non-numeric value throws FormatException and 70000, above
        /// 65535, throws OverflowException; GetByteValue and GetIntValue behave alike for their own
        /// ranges.
        /// </summary>
        public UInt16 GetuShortValue(string sectionName, string paramName)
        {
            return UInt16.Parse(GetStringValue(sectionName,paramName));
        }

        public byte GetByteValue(string sectionName, string paramName)
        {
            return byte.Parse(GetStringValue(sectionName, paramName));
        }

        public int GetIntValue(string sectionName, string paramName)
        {
            return int.Parse(GetStringValue(sectionName, paramName));
        }

        /// <summary>
        /// Returns true at the first listed parameter found in the section, false for an empty list
        /// or when none exist; a missing section throws from TryGetStringValue.
        /// </summary>
        public bool IsParamaterEnabled(String sectionName, List<string> dependsParams)
        { 
            foreach (string item in dependsParams)
            {
                string value;
                if (TryGetStringValue(sectionName, item, out value) == true)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Appends a name=value line at the stream's end; the writer is flushed but not disposed,
        /// so the stream stays open. The line falls under whichever section was appended last, so
        /// SetValue(sectionName) has to come first.
        /// </summary>
        public void SetValue(string parameterName, string parameterValue)
        {
            _dataStream.Position = _dataStream.Length;
            TextWriter textWriter = new StreamWriter(_dataStream);

            textWriter.WriteLine("{0}={1}", parameterName, parameterValue);

            textWriter.Flush();
        }

        public void SetValue(string sectionName)
        {
            _dataStream.Position = _dataStream.Length;
            // An empty name is written as a blank line and a name already starting with "[" as is;
            // anything else is wrapped, so "Port3" becomes "[Port3]".
            if (!sectionName.Equals("", StringComparison.InvariantCultureIgnoreCase) && !sectionName.StartsWith("["))
            {
                sectionName = String.Format("[{0}]", sectionName);
            }
            TextWriter textWriter = new StreamWriter(_dataStream);

            textWriter.WriteLine(sectionName);

            textWriter.Flush();
        }
    }
}
