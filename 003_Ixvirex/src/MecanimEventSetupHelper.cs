/*
 * Registers event data with MecanimEventManager on Awake. A single dataSource takes precedence
 * over the dataSources array. If neither is set, it logs a message and registers nothing.
 */
using UnityEngine;

public class MecanimEventSetupHelper : MonoBehaviour
{
    public MecanimEventData dataSource;
    public MecanimEventData[] dataSources;

    private void Awake()
    {
        if (null == dataSource)
        {
            if (dataSources == null || dataSources.Length == 0)
            {
                Debug.Log("Please setup data source of event system.");
                return;
            }
        }

        if (null != dataSource)
            MecanimEventManager.SetEventDataSource(dataSource);
        else
            MecanimEventManager.SetEventDataSource(dataSources);
    }

} // End of [public class MecanimEventSetupHelper : MonoBehaviour]

/* End of File */
