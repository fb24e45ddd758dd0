/*
 * Generic keyed store for rows of one CSV type. Add and Load overwrite existing keys, and Get
 * returns default (null for these row classes) when a key is missing. DataCheck asks each row to
 * check itself and stops at the first failure. Dic exposes the live dictionary, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

 

namespace Dradavio
{
    public class CsvTable<T0,T1> where T1 :CsvBase
    {

        protected Dictionary<T0, T1> dic;

        public Dictionary<T0,T1> Dic => dic;

        public CsvTable(){
            this.dic=new Dictionary<T0, T1>();
        }

        public void Add(T0 key,T1 value){
        

            this.dic[key] = value;
        
        }

        public bool Remove(T0 key){
        
            return this.dic.Remove(key);
        
        }

        public void Load(Dictionary<T0,T1> d)
        {
            foreach (var kv in d)
            {
                this.dic[kv.Key] = kv.Value;
            }
        }

        public T1 Get(T0 key){
        
            this.dic.TryGetValue(key, out T1 value);
        
            return value;
        
        }

        public virtual bool DataCheck() {
            foreach (var da in dic) {
                if (!da.Value.DataCheck()) {
                    return false;
                }
            }
            return true; 
        }

    }
}
