// Head gesture recognized by YesNoRecognizer (nod = Yes, shake = No) and awaited by YesNoMiniGame
public enum HeadActionType
{
	None,
	Yes,
	No
}
