/*
 * Stands in for the publisher SDK's ModuleManager: keeps the modules the game reports entering.
 */
using System.Collections.Generic;

public class ModuleManager
{
    static ModuleManager _instance;

    public static ModuleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ModuleManager();
            }
            return _instance;
        }
    }

    public string lastModuleName;
    public bool lastIsShowAd;
    /// <summary>Every module entered, in order.</summary>
    public readonly List<string> enteredModules = new List<string>();

    public void EnterModule(string moduleName, bool isShowAd)
    {
        lastModuleName = moduleName;
        lastIsShowAd = isShowAd;
        enteredModules.Add(moduleName);
    }
}
