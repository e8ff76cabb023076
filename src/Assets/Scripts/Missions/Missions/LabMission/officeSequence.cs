// Steps of the office's intro, in the order officeSequencer plays them.
public enum officeSequence
{
	enterforthefirsttime,
	waitforvideofinish,
	waitforyes,
	waitforbutonleave,
	finished
}
