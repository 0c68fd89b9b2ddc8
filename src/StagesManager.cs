using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a race's stages as children, run one after another in their order from the first, each
/// from the frame after the one before ended; the active ones are the current stages. It also hands
/// the cars' race events to their processors.
/// </summary>
public class StagesManager : MonoBehaviour
{
    /// <summary>
    /// Returns true when it has used up the event, so the later processors do not get it.
    /// </summary>
    public delegate bool EventProcessor(CarDragRace car, StageBase.StageEvent e);

    public static StagesManager instance;

    readonly Dictionary<StageBase.StageEvent, List<EventProcessor>> processors = new Dictionary<StageBase.StageEvent, List<EventProcessor>>();
    Transform next;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        next = transform.GetChild(0);
    }

    void Update()
    {
        if (next)
        {
            Begin(next);
            next = null;
        }
    }

    /// <summary>
    /// The race's controls become the stage's before it starts.
    /// </summary>
    void Begin(Transform stage)
    {
        Race.Instance.enabledControls.Clear();
        Race.Instance.enabledControls.AddRange(stage.GetComponent<StageBase>().controls);
        stage.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static List<StageBase> CurrentStages()
    {
        return instance ? new List<StageBase>(instance.GetComponentsInChildren<StageBase>()) : new List<StageBase>();
    }

    public void NextStage(StageBase stage)
    {
        int index = stage.transform.GetSiblingIndex() + 1;
        stage.gameObject.SetActive(false);
        if (index < transform.childCount)
            next = transform.GetChild(index);
    }

    /// <summary>
    /// Ends the stage and runs the stages again from the first, as a team race's next leg does.
    /// </summary>
    public void RunAgain(StageBase stage)
    {
        stage.gameObject.SetActive(false);
        next = transform.GetChild(0);
    }

    public static void SetupProcessor(EventProcessor processor, StageBase.StageEvent e)
    {
        List<EventProcessor> list;
        if (!instance.processors.TryGetValue(e, out list))
            instance.processors[e] = list = new List<EventProcessor>();
        list.Add(processor);
    }

    public static void PushEvent(CarDragRace car, StageBase.StageEvent e)
    {
        List<EventProcessor> list;
        if (instance && instance.processors.TryGetValue(e, out list))
        {
            foreach (EventProcessor processor in list.ToArray())
            {
                if (processor(car, e))
                    break;
            }
        }
    }
}
