/// The languages of the string tables; the name after "eL_" names the table.
public enum e_Languages {
	eL_English,
	eL_French,
	eL_Italian,
	eL_German,
	eL_Spanish,
	eL_Portuguese,
	eL_Dutch,
	eL_Portuguese_br,
	eL_Chinese,
	eL_Korean,
	eL_Japanese,
	eL_Russian
}
