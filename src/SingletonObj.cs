namespace Dradavio
{
    public class SingletonObj<T> where T : class, new()
    {
        static T instance;
        public static T I
        {
            get
            {
                // Created on first access. There is no lock, so the first access should come from
                // one thread.
                if (instance == null)
                {
                    instance = new T();
                }

                return instance;
            }
        }
    }
}
