// Stand-in for the asset framework's facade (the game reaches its managers through
// AppFacade.Instance.GetManager<T>(name)). Only what the game calls is here.
using System.Collections.Generic;

public class AppFacade
{
    private static AppFacade instance;
    private readonly Dictionary<string, object> managers = new Dictionary<string, object>();

    public static AppFacade Instance
    {
        get
        {
            if (instance == null)
                instance = new AppFacade();
            return instance;
        }
    }

    /// <summary>The manager registered under this name, made on first request.</summary>
    public T GetManager<T>(string typeName) where T : class, new()
    {
        object manager;
        if (!managers.TryGetValue(typeName, out manager))
        {
            manager = new T();
            managers.Add(typeName, manager);
        }
        return manager as T;
    }
}
