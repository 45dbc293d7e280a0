/*
 * Holds two fixed tables of game data embedded as JSON text and turns each into a static array on
 * demand. One table holds named entries, each tagged with an integer Country; the other holds 35
 * rank grades. Both classes follow the same path: LoadJson wraps the raw JSON array in an object
 * under the key Items and hands it to a generic FromJson. FromJson deserializes that object with
 * Unity's JsonUtility through a private Wrapper type, and LoadJson caches the result in the static
 * items field. Each class loads once, so callers must run LoadJson before reading items or calling
 * GetCarLevel, which returns null until then.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable lets JsonUtility build CarInfoItem objects as elements of Wrapper's array and fill
/// in their Name and Country fields.
/// </summary>
[Serializable]
public class CarInfoItem
{
    /// <summary>
    /// Raw table stored as a bare JSON array of objects with Name and Country keys. The keys must
    /// match the field names below exactly, because JsonUtility matches by name and leaves
    /// unmatched fields at their defaults. Names repeat within the table, so Name cannot serve as a
    /// unique key.
    /// </summary>
    static private string jsonContent = "[{\"Name\":\"Adam August Bach\",\"Country\":2},{\"Name\":\"Alice\",\"Country\":7},{\"Name\":\"Annabelle\",\"Country\":18},{\"Name\":\"Asakawa Koutarou\",\"Country\":7},{\"Name\":\"Benny Johnson\",\"Country\":3},{\"Name\":\"by\",\"Country\":16},{\"Name\":\"Celeste\",\"Country\":21},{\"Name\":\"Christina\",\"Country\":24},{\"Name\":\"Daisy\",\"Country\":10},{\"Name\":\"Daphne\",\"Country\":23},{\"Name\":\"David Lear\",\"Country\":12},{\"Name\":\"Diego\",\"Country\":6},{\"Name\":\"Eilleen\",\"Country\":2},{\"Name\":\"Elizabeth\",\"Country\":32},{\"Name\":\"Elva Bray\",\"Country\":7},{\"Name\":\"Emily\",\"Country\":12},{\"Name\":\"Esaki Shigeki\",\"Country\":4},{\"Name\":\"Hayley\",\"Country\":2},{\"Name\":\"Jacqueline\",\"Country\":16},{\"Name\":\"John Maynard\",\"Country\":14},{\"Name\":\"Joyce\",\"Country\":24},{\"Name\":\"Keira\",\"Country\":24},{\"Name\":\"Kitty Nelson\",\"Country\":30},{\"Name\":\"Leticia\",\"Country\":26},{\"Name\":\"Little Corot\",\"Country\":14},{\"Name\":\"Marcus Eaton\",\"Country\":29},{\"Name\":\"Maxine\",\"Country\":8},{\"Name\":\"McQueen\",\"Country\":29},{\"Name\":\"Miss Chen\",\"Country\":9},{\"Name\":\"Mr.Dante\",\"Country\":11},{\"Name\":\"Nancy\",\"Country\":30},{\"Name\":\"Penlope Cruz\",\"Country\":11},{\"Name\":\"PortgaDAce\",\"Country\":2},{\"Name\":\"Rita Lucia\",\"Country\":12},{\"Name\":\"Sally Walkle\",\"Country\":3},{\"Name\":\"Sana\",\"Country\":27},{\"Name\":\"Silvia\",\"Country\":29},{\"Name\":\"Sophie Cook\",\"Country\":17},{\"Name\":\"Summery\",\"Country\":7},{\"Name\":\"Susie\",\"Country\":30},{\"Name\":\"Tina\",\"Country\":15},{\"Name\":\"Uda Keita\",\"Country\":29},{\"Name\":\"Vanessa\",\"Country\":32},{\"Name\":\"Will\",\"Country\":25},{\"Name\":\"William Clark\",\"Country\":15},{\"Name\":\"ZhangWentao\",\"Country\":8},{\"Name\":\"Betty\",\"Country\":6},{\"Name\":\"Donahue\",\"Country\":15},{\"Name\":\"Kim\",\"Country\":21},{\"Name\":\"Milo\",\"Country\":29},{\"Name\":\"Florence\",\"Country\":31},{\"Name\":\"Alva\",\"Country\":5},{\"Name\":\"Kristin\",\"Country\":22},{\"Name\":\"Perry\",\"Country\":3},{\"Name\":\"Noel\",\"Country\":30},{\"Name\":\"Osborn\",\"Country\":22},{\"Name\":\"Bryce\",\"Country\":32},{\"Name\":\"Dale\",\"Country\":5},{\"Name\":\"Cook\",\"Country\":12},{\"Name\":\"Eva\",\"Country\":10},{\"Name\":\"Lewis\",\"Country\":16},{\"Name\":\"Vincent\",\"Country\":1},{\"Name\":\"Hazel\",\"Country\":23},{\"Name\":\"Meroy\",\"Country\":5},{\"Name\":\"Olive\",\"Country\":9},{\"Name\":\"Gilbert\",\"Country\":15},{\"Name\":\"Tommy\",\"Country\":27},{\"Name\":\"Violet\",\"Country\":22},{\"Name\":\"Kelvin\",\"Country\":31},{\"Name\":\"Joyce\",\"Country\":11},{\"Name\":\"Gissing\",\"Country\":13},{\"Name\":\"Oscar\",\"Country\":31},{\"Name\":\"Felix\",\"Country\":2},{\"Name\":\"Iris Wilde\",\"Country\":10},{\"Name\":\"Dale\",\"Country\":28},{\"Name\":\"Byron\",\"Country\":12},{\"Name\":\"Alva Finn\",\"Country\":16},{\"Name\":\"Paddy\",\"Country\":10},{\"Name\":\"Stone\",\"Country\":16},{\"Name\":\"Monica\",\"Country\":29},{\"Name\":\"Rusk\",\"Country\":29},{\"Name\":\"David\",\"Country\":10},{\"Name\":\"April\",\"Country\":24},{\"Name\":\"Swift\",\"Country\":14},{\"Name\":\"Catherine\",\"Country\":6},{\"Name\":\"Vera\",\"Country\":16},{\"Name\":\"Julie\",\"Country\":29},{\"Name\":\"Maria\",\"Country\":16},{\"Name\":\"Tobias\",\"Country\":18},{\"Name\":\"Jeremy\",\"Country\":25},{\"Name\":\"Kelly\",\"Country\":5},{\"Name\":\"Nick\",\"Country\":11},{\"Name\":\"Field\",\"Country\":29},{\"Name\":\"Greg Rusk\",\"Country\":23},{\"Name\":\"Anne\",\"Country\":29},{\"Name\":\"Tuttle\",\"Country\":13},{\"Name\":\"Carrie\",\"Country\":12},{\"Name\":\"Juliet\",\"Country\":4},{\"Name\":\"Wallace\",\"Country\":16},{\"Name\":\"Doyle\",\"Country\":13},{\"Name\":\"Gladys Wodehous\",\"Country\":11},{\"Name\":\"Dwight Alsop\",\"Country\":10},{\"Name\":\"Tammy Eddie\",\"Country\":3},{\"Name\":\"Kitty\",\"Country\":22},{\"Name\":\"ZOO\",\"Country\":25},{\"Name\":\"Unity\",\"Country\":1},{\"Name\":\"ErinI.\",\"Country\":15},{\"Name\":\"Blue\",\"Country\":16},{\"Name\":\"A.C.\",\"Country\":28},{\"Name\":\"Monster\",\"Country\":8},{\"Name\":\"Emotion\",\"Country\":22},{\"Name\":\"Sun\",\"Country\":32},{\"Name\":\"Moon\",\"Country\":16},{\"Name\":\"Serious\",\"Country\":4},{\"Name\":\"Groomsman\",\"Country\":24},{\"Name\":\"Bitch?\",\"Country\":11},{\"Name\":\"Root\",\"Country\":29},{\"Name\":\"Empress\",\"Country\":17},{\"Name\":\"minoz\",\"Country\":13},{\"Name\":\"Vampir\",\"Country\":22},{\"Name\":\"Emotional?\",\"Country\":5},{\"Name\":\"stronger\",\"Country\":29},{\"Name\":\"Vicious\",\"Country\":11},{\"Name\":\"Tears\",\"Country\":22},{\"Name\":\"Resurgam\",\"Country\":5},{\"Name\":\"Emotiona\",\"Country\":21},{\"Name\":\"Excuses.\",\"Country\":19},{\"Name\":\"Anesthesia\",\"Country\":3},{\"Name\":\"Madman\",\"Country\":13},{\"Name\":\"Monster\",\"Country\":21},{\"Name\":\"Corner\",\"Country\":16},{\"Name\":\"Antidote.\",\"Country\":12},{\"Name\":\"Betray\",\"Country\":10},{\"Name\":\"Existence\",\"Country\":16},{\"Name\":\"betray\",\"Country\":9},{\"Name\":\"Antidote.\",\"Country\":4},{\"Name\":\"LAY\",\"Country\":26},{\"Name\":\"Growl\",\"Country\":28},{\"Name\":\"Armani\",\"Country\":5},{\"Name\":\"Zombie.\",\"Country\":16},{\"Name\":\"growl?\",\"Country\":15},{\"Name\":\"Bombasti\",\"Country\":16},{\"Name\":\"Raglia\",\"Country\":28},{\"Name\":\"wolf\",\"Country\":21},{\"Name\":\"Autumn\",\"Country\":22},{\"Name\":\"Despair\",\"Country\":27},{\"Name\":\"Gucci\",\"Country\":19},{\"Name\":\"Bewitch\",\"Country\":22},{\"Name\":\"Challenger\",\"Country\":26},{\"Name\":\"Lightsaber\",\"Country\":27},{\"Name\":\"Te Fuir\",\"Country\":4},{\"Name\":\"fine\",\"Country\":22},{\"Name\":\"Sweetie\",\"Country\":28},{\"Name\":\"Archer\",\"Country\":26},{\"Name\":\"Soldoros\",\"Country\":16},{\"Name\":\"fairy\",\"Country\":16},{\"Name\":\"Haveyounow\",\"Country\":19},{\"Name\":\"-- Estrus\",\"Country\":2},{\"Name\":\"Tempted\",\"Country\":4},{\"Name\":\"== pamper?\",\"Country\":8},{\"Name\":\"Otis Grant\",\"Country\":12},{\"Name\":\"Jim Child\",\"Country\":13},{\"Name\":\"Mag Locke\",\"Country\":20},{\"Name\":\"Sylvia Edie\",\"Country\":20},{\"Name\":\"Robin Parker\",\"Country\":9},{\"Name\":\"Andrea Connor\",\"Country\":8},{\"Name\":\"Pearl Grote\",\"Country\":18},{\"Name\":\"Cora\",\"Country\":16},{\"Name\":\"Wade Carey\",\"Country\":5},{\"Name\":\"Jeff Anna\",\"Country\":16},{\"Name\":\"Sherry\",\"Country\":18},{\"Name\":\"Linda Bach\",\"Country\":30},{\"Name\":\"Vito Walter\",\"Country\":23},{\"Name\":\"Lesley Katte\",\"Country\":11},{\"Name\":\"Lynn III.\",\"Country\":20},{\"Name\":\"May\",\"Country\":15},{\"Name\":\"Justin\",\"Country\":12},{\"Name\":\"Toland\",\"Country\":5},{\"Name\":\"Leighton\",\"Country\":2},{\"Name\":\"Peg\",\"Country\":12},{\"Name\":\"Nina\",\"Country\":28},{\"Name\":\"Rita\",\"Country\":6},{\"Name\":\"Lily\",\"Country\":12},{\"Name\":\"Jay\",\"Country\":30},{\"Name\":\"Les\",\"Country\":26},{\"Name\":\"Phil\",\"Country\":9},{\"Name\":\"Elsa\",\"Country\":7},{\"Name\":\"Smollett\",\"Country\":4},{\"Name\":\"Maud\",\"Country\":9},{\"Name\":\"Funk\",\"Country\":13},{\"Name\":\"Emma\",\"Country\":7},{\"Name\":\"Jim\",\"Country\":9},{\"Name\":\"Rob\",\"Country\":16},{\"Name\":\"Bess\",\"Country\":22},{\"Name\":\"Joule\",\"Country\":5}]";
    [SerializeField] public string Name;
    [SerializeField] public int Country;

    /// <summary>
    /// Cache filled by LoadJson, where null means not yet loaded. The same array is shared by every
    /// caller, so a change to one of its elements is seen everywhere.
    /// </summary>
    static public CarInfoItem[] items;

    static public void LoadJson() {
        // Makes repeat calls do nothing: the embedded text never changes, so one parse is enough
        // and later calls keep the same array instance.
        if (items != null) {
            return;
        }

        // JsonUtility can only deserialize a JSON object, not a top-level array, so the array is
        // wrapped as {"Items":[...]} to fit Wrapper's Items field. The key must match that field
        // name, or Items comes back null.
        string jsonArray = "{\"Items\":" + jsonContent + "}";
        items = FromJson<CarInfoItem>(jsonArray);
    }

    static public T[] FromJson<T>(string json) {
        // Builds a Wrapper<T> from the text and returns its array. The JSON must carry the Items
        // key; otherwise the field keeps its default and null is returned. Being public and
        // generic, it can parse any array wrapped this way, not only this class's table.
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    /// <summary>
    /// Private holder that gives JsonUtility an object with an array field. Each outer class nests
    /// its own copy, so CarLevelItem has a separate identical one.
    /// </summary>
    [Serializable]
    private class Wrapper<T> {
        public T[] Items;
    }
}

/// <summary>
/// Rank table entry, marked Serializable for the same reason as CarInfoItem so JsonUtility can fill
/// its fields.
/// </summary>
[Serializable]
public class CarLevelItem
{
    /// <summary>
    /// Ranks with ids 1 to 35 in ascending order, in seven tiers of five steps each. Within a tier
    /// the grade number falls from 5 to 1 as id rises, and icon gives the tier as 1 to 7. upgrade
    /// is 1 only on the first step of each tier after the first: ids 6, 11, 16, 21, 26 and 31.
    /// </summary>
    static private string jsonContent = "[{\"id\":1,\"grade\":\"Copper 5\",\"icon\":1,\"upgrade\":0},{\"id\":2,\"grade\":\"Copper 4\",\"icon\":1,\"upgrade\":0},{\"id\":3,\"grade\":\"Copper 3\",\"icon\":1,\"upgrade\":0},{\"id\":4,\"grade\":\"Copper 2\",\"icon\":1,\"upgrade\":0},{\"id\":5,\"grade\":\"Copper 1\",\"icon\":1,\"upgrade\":0},{\"id\":6,\"grade\":\"Silver 5\",\"icon\":2,\"upgrade\":1},{\"id\":7,\"grade\":\"Silver 4\",\"icon\":2,\"upgrade\":0},{\"id\":8,\"grade\":\"Silver 3\",\"icon\":2,\"upgrade\":0},{\"id\":9,\"grade\":\"Silver 2\",\"icon\":2,\"upgrade\":0},{\"id\":10,\"grade\":\"Silver 1\",\"icon\":2,\"upgrade\":0},{\"id\":11,\"grade\":\"Gold 5\",\"icon\":3,\"upgrade\":1},{\"id\":12,\"grade\":\"Gold 4\",\"icon\":3,\"upgrade\":0},{\"id\":13,\"grade\":\"Gold 3\",\"icon\":3,\"upgrade\":0},{\"id\":14,\"grade\":\"Gold 2\",\"icon\":3,\"upgrade\":0},{\"id\":15,\"grade\":\"Gold 1\",\"icon\":3,\"upgrade\":0},{\"id\":16,\"grade\":\"Platinum5\",\"icon\":4,\"upgrade\":1},{\"id\":17,\"grade\":\"Platinum4\",\"icon\":4,\"upgrade\":0},{\"id\":18,\"grade\":\"Platinum3\",\"icon\":4,\"upgrade\":0},{\"id\":19,\"grade\":\"Platinum2\",\"icon\":4,\"upgrade\":0},{\"id\":20,\"grade\":\"Platinum1\",\"icon\":4,\"upgrade\":0},{\"id\":21,\"grade\":\"Diamond 5\",\"icon\":5,\"upgrade\":1},{\"id\":22,\"grade\":\"Diamond 4\",\"icon\":5,\"upgrade\":0},{\"id\":23,\"grade\":\"Diamond 3\",\"icon\":5,\"upgrade\":0},{\"id\":24,\"grade\":\"Diamond 2\",\"icon\":5,\"upgrade\":0},{\"id\":25,\"grade\":\"Diamond 1\",\"icon\":5,\"upgrade\":0},{\"id\":26,\"grade\":\"Master 5\",\"icon\":6,\"upgrade\":1},{\"id\":27,\"grade\":\"Master 4\",\"icon\":6,\"upgrade\":0},{\"id\":28,\"grade\":\"Master 3\",\"icon\":6,\"upgrade\":0},{\"id\":29,\"grade\":\"Master 2\",\"icon\":6,\"upgrade\":0},{\"id\":30,\"grade\":\"Master 1\",\"icon\":6,\"upgrade\":0},{\"id\":31,\"grade\":\"Challenger5\",\"icon\":7,\"upgrade\":1},{\"id\":32,\"grade\":\"Challenger4\",\"icon\":7,\"upgrade\":0},{\"id\":33,\"grade\":\"Challenger3\",\"icon\":7,\"upgrade\":0},{\"id\":34,\"grade\":\"Challenger2\",\"icon\":7,\"upgrade\":0},{\"id\":35,\"grade\":\"Challenger1\",\"icon\":7,\"upgrade\":0}]";
    [SerializeField] public string grade;
    [SerializeField] public int id;
    [SerializeField] public int icon;
    /// <summary>
    /// No key in the embedded JSON sets aiprobability, so entries built by LoadJson hold 0 here.
    /// </summary>
    [SerializeField] public float aiprobability;
    [SerializeField] public int upgrade;

    /// <summary>
    /// Cached rank table, null until LoadJson runs; GetCarLevel reads from it.
    /// </summary>
    static public CarLevelItem[] items;

    static public void LoadJson() {
        // Same one-time guard as CarInfoItem.LoadJson: after the first load, later calls return at
        // once and keep the cached array.
        if (items != null) {
            return;
        }

        // Same wrapping as CarInfoItem.LoadJson, needed for the same JsonUtility limit on
        // top-level arrays.
        string jsonArray = "{\"Items\":" + jsonContent + "}";
        items = FromJson<CarLevelItem>(jsonArray);
    }

    static public T[] FromJson<T>(string json) {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }


    /// <summary>
    /// Finds the entry whose id field equals the argument by a linear scan, so the result does not
    /// depend on array position. With the embedded table, GetCarLevel(11) returns the Gold 5 entry
    /// with icon 3 and upgrade 1.
    /// </summary>
    static public CarLevelItem GetCarLevel(int id) {
        // Returns null rather than throwing when LoadJson has not run yet, so a caller cannot tell
        // an unloaded table from an unknown id.
        if (items == null) {
            return null;
        }
        for (int i = 0; i < items.Length; i++) {
            if (items[i].id == id) {
                return items[i];
            }
        }
        // Ids outside 1 to 35, such as 0 or 36, end here with null, so callers must check the
        // result before using it.
        return null;
    }

    [Serializable]
    private class Wrapper<T> {
        public T[] Items;
    }
}
