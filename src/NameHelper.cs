/*
 * Returns a random name from AllNames that is not in the given exclusion list, then randomly
 * changes its letter case. The pick is made by GetRandomDistinct, which is called with the
 * exclusions and 50. RandomizeCases then leaves about half the names as written and turns the rest
 * to upper, lower or alternating case.
 */
using UnityEngine;
using GarnoNo;
using System.Collections.Generic;

public static class NameHelper
{
    /// <summary>
    /// Converts the list to an array and uses the params overload.
    /// </summary>
    public static string GetNameExcept(List<string> except)
    {
        return GetNameExcept(except.ToArray());
    }

    public static string GetNameExcept(params string[] except)
    {
        string name = AllNames.GetRandomDistinct(except, 50);
        return RandomizeCases(name);
    }

    static string RandomizeCases(string name)
    {
        // Case split for rand in 0..1: at or below 0.5 the name is unchanged (about 50%). From 0.5
        // to 0.7 it becomes upper case, from 0.7 to 0.9 lower case (about 20% each), and above 0.9
        // it alternates (about 10%).
        float rand = Random.Range(0f, 1f);

        if (rand > .5f)
        {
            if (rand > .9f)
            {
                name = AlternateCases(name);
            }
            else if (rand > .7f)
            {
                name = name.ToLower();
            }
            else
                name = name.ToUpper();
        }

        return name;
    }

    static string AlternateCases(string name)
    {
        // Even positions become lower case and odd positions upper case, so "Olive" becomes
        // "oLiVe". The result is rebuilt one character at a time by string concatenation.
        char[] chars = name.ToCharArray();
        name = string.Empty;

        for (int i = 0; i < chars.Length; i++)
        {
            string val = chars[i].ToString();
            name += (i % 2 == 1) ? val.ToUpper() : val.ToLower();
        }

        return name;
    }

    /// <summary>
    /// Candidate pool for GetNameExcept. The array is public and static, so any code can read it or
    /// change its entries.
    /// </summary>
    public static string[] AllNames = new string[] { "Lavada", "Anastasia", "Jackeline", "Olive", "Florida", "Jeremiah", "Jerald", "Germaine", "Ulrike", "Alina", "Elden", "Mamie", "Tiffaney", "Clotilde", "Bobby", "Angel", "Barton", "Vennie", "Alissa", "Efrain", "Sigrid", "Delilah", "Tomiko", "Rachele", "Illa", "Sherril", "Zita", "Elda", "Mario", "Deena", "Concepcion", "Isidra", "Daren", "Wonda", "India", "Lauryn", "Sandi", "Leslee", "Erin", "Margareta", "Celesta", "Delaine", "Karena", "Cheryle", "Emilee", "Evalyn", "Broderick", "Evon", "Zachariah", "Mana", "Waylon", "Jacinta", "Margaret", "Arletta", "Olinda", "Laquita", "Jean", "Dorothea", "Vivian", "Sima", "Marilou", "Onita", "Malcolm", "Breanna", "Katherine", "Issac", "Mazie", "Denisse", "Juliana", "Noah", "Jena", "Winter", "Fabiola", "Brigette", "Levi", "Athena", "Demetrius", "Letha", "Gussie", "Eartha", "Minh", "Raguel", "Dillon", "Yvonne", "Clayton", "Shelia", "Shemika", "Tiffani", "Miesha", "Jeniffer", "Nery", "Sebastian", "Felicitas", "Kanisha", "Charles", "Tequila", "Kristin", "Mina", "Ruthe", "Moriah", "Shanell", "Bernie", "Sonny", "Margene", "Loyce", "Shantelle", "Carmen", "Cherrie", "Ricki", "Magan", "Paula", "Soledad", "Lida", "Ermelinda", "Efren", "Heidy", "Errol", "Bruna", "Truman", "Shin", "Delora", "Altagracia", "Alanna", "Catina", "Mitchel", "Willetta", "Stephenie", "Jenice", "Asia", "Nikia", "Victoria", "Stefan", "Sharri", "Duncan", "Lavera", "Roxanna", "Sharyl", "Young", "Lexie", "Mariam", "Chanelle", "Trula", "Erich", "Abraham", "Noel", "Derek", "Arden", "Ara", "Jeri", "Rachel", "Evette", "Margie", "Chris", "Shelton", "Marlon", "Meaghan", "Luba", "Shameka", "Quiana", "Ta", "Tyisha", "Iris", "Rachell", "Wendell", "Angeline", "Loni", "Eufemia", "Dallas", "Fidel", "Carrie", "Sybil", "Sherell", "Jani", "Reyna", "Roberta", "Season", "Jose", "Lakeshia", "Sol", "Emilia", "Katharyn", "Fermina", "Charolette", "Max", "Jenny", "Bradley", "Chantelle", "Pamelia", "Dolores", "Zachery", "Lavina", "Reanna", "Lemuel", "Olene", "Frances", "Vicente", "Bertram", "Un", "Sheena", "Mitchell", "Shawana", "Sommer", "Donetta", "Carmella", "Ami", "Jamar", "Man", "Tessie", "Lakiesha", "Mistie", "Markita", "Caroyln", "German", "Claribel", "Cordelia", "Chantel", "Willard", "Elna", "Lottie", "Micah", "Coy", "Sona", "Fausto", "Ashlea", "Machelle", "Gerald", "Griselda", "Barrett", "Dale", "Jesse", "Cristin", "Myriam", "Ardell", "Anya", "Joshua", "Valene", "Eunice", "Dannielle", "Sherry", "Taylor", "Sharon", "Elba", "Emilio", "Deshawn", "Chia", "Shona", "Jacklyn", "Saturnina", "Deidre", "Coralie"};
}
