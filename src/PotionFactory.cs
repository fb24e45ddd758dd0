using Swift;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace Dradavio
{
    public class PotionFactory : SingletonObj<PotionFactory>
    {
		/// <summary>
		/// Finds the class by the table's script name inside the Dradavio namespace. The class must
		/// be findable by Type.GetType and must have an (int) constructor, or the call fails.
		/// </summary>
		public Potion CreatePotion(int id)
		{
			
			if (!constructors.TryGetValue(id, out ConstructorInfo constructor))
			{
				var csv = CsvManager.Instance.GetCsvPotion(id);
				var fullName = "Dradavio." + csv.script;
				Type type = Type.GetType(fullName);
                if (type is null)
                {
					// An unknown script name fails loudly here rather than returning null.
					throw new Exception("Type not found: " + fullName);
                }
				constructor = type.GetConstructor(new Type[1] { typeof(int) });
			}
			return (Potion)constructor.Invoke(new object[1] { id });
		}

        public T CreatePotion<T>(int id) where T: Potion
        {
			// Returns null if the potion built for this id is not a T.
			return CreatePotion(id) as T;
        }

		private Dictionary<int, ConstructorInfo> constructors = new Dictionary<int, ConstructorInfo>();
	}
}
