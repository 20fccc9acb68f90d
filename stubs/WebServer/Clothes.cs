// Stand-in data of the game's PHP web services (see WebServices.cs): the clothes shop's catalogue
// and the outfit that a new account wears. An item is "main.sub.item.colour.style"; only items
// whose parts the avatar rigs hold (AvatarPartsGrabber.GrabAvatarParts) are used, so headwear,
// jackets and dresses are only ever worn as "none" (item 0).
using System.Collections.Generic;

namespace WebServer
{
    /// <summary>A shop item for one gender (1 male, 2 female); one of the two prices is 0.</summary>
    public record CatalogueItem(int Gender, string Item, int Cash, int Points);

    public static class Clothes
    {
        /// <summary>The shop; uty_ShopCR lists the items of the account's gender.</summary>
        public static readonly IReadOnlyList<CatalogueItem> Catalogue = new[]
        {
            new CatalogueItem(1, "1.1.1.2.0", 0, 50),   // face, colour 2
            new CatalogueItem(1, "1.2.1.2.0", 0, 30),   // eyes, colour 2
            new CatalogueItem(1, "2.1.2.1.0", 0, 80),   // short hair 2, two colours
            new CatalogueItem(1, "2.1.2.2.0", 0, 80),
            new CatalogueItem(1, "2.1.3.1.0", 5, 0),
            new CatalogueItem(1, "3.1.2.1.0", 0, 100),  // T-shirt 2, two colours
            new CatalogueItem(1, "3.1.2.3.0", 0, 100),
            new CatalogueItem(1, "3.2.1.1.0", 10, 0),   // shirt
            new CatalogueItem(1, "3.3.1.1.0", 40, 0),   // pullover
            new CatalogueItem(1, "3.4.1.1.0", 0, 150),  // sweatshirt
            new CatalogueItem(1, "4.1.1.1.0", 0, 60),   // short legs
            new CatalogueItem(1, "4.2.2.1.0", 12, 0),   // long legs 2, two colours
            new CatalogueItem(1, "4.2.2.2.0", 12, 0),
            new CatalogueItem(1, "5.1.1.2.0", 0, 90),   // shoes, colour 2
            new CatalogueItem(2, "1.1.1.2.0", 0, 50),
            new CatalogueItem(2, "1.2.1.2.0", 0, 30),
            new CatalogueItem(2, "2.2.2.1.0", 0, 80),   // long hair 2, two colours
            new CatalogueItem(2, "2.2.2.2.0", 0, 80),
            new CatalogueItem(2, "2.2.3.1.0", 5, 0),
            new CatalogueItem(2, "3.1.2.1.0", 0, 100),
            new CatalogueItem(2, "3.1.2.2.0", 0, 100),
            new CatalogueItem(2, "3.3.1.1.0", 40, 0),
            new CatalogueItem(2, "3.4.1.1.0", 0, 150),
            new CatalogueItem(2, "4.1.1.1.0", 0, 60),
            new CatalogueItem(2, "4.2.2.1.0", 12, 0),
            new CatalogueItem(2, "4.2.3.1.0", 0, 120),
            new CatalogueItem(2, "5.1.2.1.0", 0, 90),   // shoes 2, two colours
            new CatalogueItem(2, "5.1.2.2.0", 0, 90),
            new CatalogueItem(2, "5.1.3.1.0", 8, 0),
        };

        /// <summary>
        /// The fourteen slots b to o (head, eyes, short hair, long hair, headwear, T-shirt, shirt,
        /// pullover, sweatshirt, jacket, dress, short legs, long legs, shoes) of a new account of
        /// the gender (1 male, else female). Its skin is 1.
        /// </summary>
        public static IReadOnlyList<string> DefaultOutfit(int gender) => gender == 1 ? Male : Female;

        static readonly string[] Male =
        {
            "1.1.1.1.0", "1.2.1.1.0", "2.1.1.1.0", "2.2.0.0.0", "2.3.0.0.0", "3.1.1.1.0", "3.2.0.0.0",
            "3.3.0.0.0", "3.4.0.0.0", "3.5.0.0.0", "3.6.0.0.0", "4.1.0.0.0", "4.2.1.1.0", "5.1.1.1.0",
        };

        static readonly string[] Female =
        {
            "1.1.1.1.0", "1.2.1.1.0", "2.1.0.0.0", "2.2.1.1.0", "2.3.0.0.0", "3.1.1.1.0", "3.2.0.0.0",
            "3.3.0.0.0", "3.4.0.0.0", "3.5.0.0.0", "3.6.0.0.0", "4.1.0.0.0", "4.2.1.1.0", "5.1.1.1.0",
        };
    }
}
