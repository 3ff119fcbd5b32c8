/*
 * Each frame, asks MecanimEventManager for the events due on this object's Animator and forwards
 * each event by function name to the SendMsgCtrl on the same GameObject. Awake caches the
 * components and the runtime controller. Start loads the event data after every Awake on the
 * object has run. Update then queries with the cached controller's instance id and the stored
 * per-animator state history.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MecanimEventEmitterWithSendMsgMgr : MonoBehaviour
{
    UnityEngine.Object animatorController;
    Animator animator;
    MecanimEventData data;

    /// <summary>
    /// Nested lookup produced by LoadData: animator instance id, then layer, then state name hash,
    /// then that state's events.
    /// </summary>
    Dictionary<
            Int32, //animator instance id
            Dictionary<
                            int,    //layer
                            Dictionary<
                                            int,    //state name hash
                                            List<MecanimEvent>
                                        >
                        >
              > loadedData;
    /// <summary>
    /// Persists across frames and is handed to GetEvents on every call.
    /// </summary>
    Dictionary<
                    Int32, 
                    Dictionary<Int32, AnimatorStateInfo>
              > lastStates =
                    new Dictionary<
                                    Int32,
                                    Dictionary<Int32, AnimatorStateInfo>
                                  > ();

    SendMsgCtrl msgCtrl;

    private void Awake()
    {
        // Keeps a controller that was already assigned and otherwise looks one up.
        msgCtrl = msgCtrl ?? GetComponent<SendMsgCtrl>();
        animator = GetComponent<Animator>();

        data = GetComponent<MecanimEventData>();
        animatorController = this.animator.runtimeAnimatorController;
    }

    private void Start()
    {
        loadedData = MecanimEventManager.LoadData(data);
    }

    private void Update()
    {
        // Without a SendMsgCtrl on this object, no events are fetched or dispatched.
        if (msgCtrl == null) return;

        MecanimEvent[] events =
           MecanimEventManager.GetEvents(loadedData, lastStates, animatorController.GetInstanceID(), animator);

        foreach (MecanimEvent e in events)
        {
            // Each event is passed to SetCurrentContext immediately before its own dispatch.
            MecanimEvent.SetCurrentContext(e);

            // Events without a parameter type are dispatched with a null argument.
            if (e.paramType != EventParameterTypes.None)
                msgCtrl.DispatchFunction(e.functionName, e.parameter);
            else
                msgCtrl.DispatchFunction(e.functionName);
        }
    }
}
