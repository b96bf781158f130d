using Xamarin.Forms;

namespace PokeNotifier
{
    /// <summary>
    /// App-wide values: the Parse keys, the addresses of the servers (this machine), the player's
    /// team with its colour, and the Pokédex names.
    /// </summary>
    public static class Constants
    {
        public static string ApplicationId = "PokeNotifier";
        public static string RestKey = "PokeNotifierRestKey";
        public static string ParseServer = "http://localhost:1337/parse";
        public static string MapService = "http://localhost:8088/pokemap/index.php";

        public static string myTeam;
        public static Color myGymColor = Color.Gray;
        public static Color lureColor = Color.FromHex("#E040FB");

        /// <summary>
        /// Sets the player's team and the colour of its gyms; an unknown team gets gray.
        /// </summary>
        public static void setGym(string team)
        {
            myTeam = team;
            switch (team)
            {
                case "Mystic":
                    myGymColor = Color.FromHex("#1976D2");
                    break;
                case "Valor":
                    myGymColor = Color.FromHex("#D32F2F");
                    break;
                case "Instinct":
                    myGymColor = Color.FromHex("#FBC02D");
                    break;
                default:
                    myGymColor = Color.Gray;
                    break;
            }
        }

        /// <summary>
        /// The 151 names in Pokédex order, so the name of id n is at index n - 1.
        /// </summary>
        public static readonly string[] AllPokemons = {
            "Bulbasaur", "Ivysaur", "Venusaur", "Charmander", "Charmeleon", "Charizard", "Squirtle", "Wartortle",
            "Blastoise", "Caterpie", "Metapod", "Butterfree", "Weedle", "Kakuna", "Beedrill", "Pidgey", "Pidgeotto",
            "Pidgeot", "Rattata", "Raticate", "Spearow", "Fearow", "Ekans", "Arbok", "Pikachu", "Raichu", "Sandshrew",
            "Sandslash", "Nidoran♀", "Nidorina", "Nidoqueen", "Nidoran♂", "Nidorino", "Nidoking", "Clefairy",
            "Clefable", "Vulpix", "Ninetales", "Jigglypuff", "Wigglytuff", "Zubat", "Golbat", "Oddish", "Gloom",
            "Vileplume", "Paras", "Parasect", "Venonat", "Venomoth", "Diglett", "Dugtrio", "Meowth", "Persian",
            "Psyduck", "Golduck", "Mankey", "Primeape", "Growlithe", "Arcanine", "Poliwag", "Poliwhirl", "Poliwrath",
            "Abra", "Kadabra", "Alakazam", "Machop", "Machoke", "Machamp", "Bellsprout", "Weepinbell", "Victreebel",
            "Tentacool", "Tentacruel", "Geodude", "Graveler", "Golem", "Ponyta", "Rapidash", "Slowpoke", "Slowbro",
            "Magnemite", "Magneton", "Farfetch'd", "Doduo", "Dodrio", "Seel", "Dewgong", "Grimer", "Muk", "Shellder",
            "Cloyster", "Gastly", "Haunter", "Gengar", "Onix", "Drowzee", "Hypno", "Krabby", "Kingler", "Voltorb",
            "Electrode", "Exeggcute", "Exeggutor", "Cubone", "Marowak", "Hitmonlee", "Hitmonchan", "Lickitung",
            "Koffing", "Weezing", "Rhyhorn", "Rhydon", "Chansey", "Tangela", "Kangaskhan", "Horsea", "Seadra",
            "Goldeen", "Seaking", "Staryu", "Starmie", "Mr. Mime", "Scyther", "Jynx", "Electabuzz", "Magmar",
            "Pinsir", "Tauros", "Magikarp", "Gyarados", "Lapras", "Ditto", "Eevee", "Vaporeon", "Jolteon", "Flareon",
            "Porygon", "Omanyte", "Omastar", "Kabuto", "Kabutops", "Aerodactyl", "Snorlax", "Articuno", "Zapdos",
            "Moltres", "Dratini", "Dragonair", "Dragonite", "Mewtwo", "Mew"
        };
    }
}
