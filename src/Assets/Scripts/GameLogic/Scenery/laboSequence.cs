// Steps of the lab's story; LaboSequencer indexes its sequences by this value, keep the order.
public enum laboSequence
{
	enterForTheFirstTime,
	goToSurgery,
	goToStadium,
	goToMall,
	goToCave,
	saveTheWorld,
	worldIsSaved,
	finished,
	/// <summary>
	/// decryptCode sits after finished, so new steps go at the end to keep the indices.
	/// </summary>
	decryptCode
}
