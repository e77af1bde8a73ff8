// Index of the warlord skill chosen in a slot (active power, trait, defense bonus, mercenary bonus).
public enum ChosenSkill { First, Second, Third }
