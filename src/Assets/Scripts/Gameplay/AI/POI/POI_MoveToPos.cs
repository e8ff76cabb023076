//
// Point of interest that only brings the rabbid to its position (near the bomb, in front of the player):
// it is done as soon as the rabbid gets there. While it stays enabled, the rabbid comes back to it
// when it has nothing better to do.
//
public class POI_MoveToPos : NPC_PointOfInterest
{
	protected override void OnActivate()
	{
		base.OnActivate();
		mb_complete = true;
	}
}
