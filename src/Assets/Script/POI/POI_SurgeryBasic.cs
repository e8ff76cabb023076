/*
 * Registers the NPC with Surgery when activation succeeds and removes it on deactivation, passing
 * whether it was interrupted; the controller is held in a local before base deactivation runs.
 */
using UnityEngine;

public class POI_SurgeryBasic : NPC_PointOfInterest
{

    public POI_SurgeryBasic()
    {

    }

    public override bool TryActivate(NPC_Controller _controller)
    {
        bool ret = base.TryActivate(_controller);
        if (ret)
        {
            Surgery.Instance.AddRabbid(m_npcController);
        }
        return ret;
    }


    protected override void OnDeactivate()
    {
        var controller = m_npcController;
        base.OnDeactivate();

        Surgery.Instance.RemoveRabbid(controller, mb_interrupted);

    }

}
