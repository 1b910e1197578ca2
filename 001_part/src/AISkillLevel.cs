/// Difficulty of the computer's outfield players and keeper.
public enum AISkillLevel {
	Amateur
}
