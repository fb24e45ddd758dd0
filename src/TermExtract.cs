/*
 * Turns term markup in text into bold tags and collects the ids of the named terms, then can join
 * those terms' names and descriptions into one block. ExtractTerm finds names in both the
 * <term>name</term> and <term=name>…</term> forms, FindTerm resolves each name to a CsvTerm id
 * through a cached lookup, and CombineTermDesc formats the collected ids.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Swift;

namespace Dradavio
{
    public static class TermExtract
    {
        /// <summary>
        /// Name-to-id cache shared by all calls; failed lookups are not stored, so they are
        /// searched again next time.
        /// </summary>
        private static Dictionary<string, int> termMapDic = new Dictionary<string, int>();
        private static readonly Regex defaultTermReges  = new ("(?<=\\<term\\>).*?(?=\\<\\/term\\>)");
        /// <summary>
        /// Lazy match takes the name after "&lt;term=" up to the first "&gt;" that is followed
        /// later by "&lt;/term&gt;", e.g. "fire" from "&lt;term=fire&gt;Burn&lt;/term&gt;".
        /// </summary>
        private static readonly Regex complexTermReges = new ("(?<=\\<term\\=).*?(?=\\>.*\\<\\/term\\>)");
        private static Dictionary<int, CsvTerm> termDic
        { 
            get => CsvManager.Instance.GetCsvTerms();
        }
        
        public static string ExtractTerm(this string s, HashSet<int> set = null)
        {
            if(set == null) set = new HashSet<int> { };

            //对照CSVterm的已有名词查找源字符串中是否包含名词
            //并替换为特殊标签以备参照
            var ns = s;
            ns = ns.Replace("</term>", "</b>");
            ns = ns.Replace("<term>", "<b>");
            // Both searches run on the original s, not ns, because ns has already lost its <term>
            // tags.
            var matches = defaultTermReges.Matches(s);
            var complexMatches = complexTermReges.Matches(s);
            
            for (int i = 0; i < matches.Count; i++)
            {
                var term = matches[i].Value;
                ns = FindTerm(ns, term, set);
            }
            
            for (int i = 0; i < complexMatches.Count; i++)
            {
                var term = complexMatches[i].Value;
                ns = FindTerm(ns, term, set);
            }
            return ns;
        }

        private static string FindTerm(string str,string term, HashSet<int> set)
        {
            // Lookup ignores case, but the cache key is the text exactly as written.
            if (!termMapDic.ContainsKey(term))
            {
                bool findTerm = false;
                
                foreach (var termevery in termDic)
                {
                    if (string.Equals(termevery.Value.name, term,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        termMapDic[term] = termevery.Key;
                        findTerm = true;
                        break;
                    }
                }

                if (findTerm == false)
                {
                    Debug.LogError($"cannot find term {term} in CsvTerm");
                    return str;
                }
            }


            set.Add(termMapDic[term]);
            // Only the <term=name> form still remains in str; for the plain form this replace
            // finds nothing.
            str=str.Replace($@"<term={term}>", "<b>");
            return str;
        }

        private static readonly StringBuilder SB = new StringBuilder();
        public static string CombineTermDesc(HashSet<int> terms)
        {
            SB.Clear();
            terms.ForEach((i, term) =>
            {
                // Every entry except the last ends with a line break; an empty set yields an empty
                // string.
                if (i < terms.Count - 1)
                {
                    SB.AppendLine($"<b>{termDic[term].name}</b>:{termDic[term].desc}");
                }
                else
                {
                    SB.Append($"<b>{termDic[term].name}</b>:{termDic[term].desc}");
                }
            });
            return SB.ToString();
        }
        public static string CombineTermDesc(this string s)
        {
            var arr = new HashSet<int> { };
            ExtractTerm(s, arr);
            return CombineTermDesc(arr);
        }
        public static string ExtractAndCombineTermDesc(this string s, out string termsDesc)
        {
            var arr = new HashSet<int> { };
            var r = ExtractTerm(s, arr);
            termsDesc = CombineTermDesc(arr);
            return r;
        }
    }
}
