namespace COTextBase {
	public enum TextType {
		LONG_RUS,
		LONG_ENG,
		SHORT_RUS,
		SHORT_ENG,
		SHORT,
		PACKED,
		// A document's language choice is the long text of that language, with its fallbacks.
		RUS = LONG_RUS,
		ENG = LONG_ENG
	}
}
