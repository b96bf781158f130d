/*
 * Lure holds one lure notification that Json.NET maps from JSON keys of the same names, and turns
 * it into a PokeCard for the list. makePokeCard picks the card title by audience and converts the
 * expiry to local time for both the due date and the remaining minutes.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using PokeNotifier.AppResources;

namespace PokeNotifier
{
    public class Lure : INotification
    {
        public Lure()
        {
        }

        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
        [JsonProperty(PropertyName = "userName")]
        public string userName { get; set; }
        [JsonProperty(PropertyName = "userID")]
        public string userID { get; set; }
        [JsonProperty(PropertyName = "exp_date")]
        public DateTime exp_date { get; set; }
        [JsonProperty(PropertyName = "points")]
        public int points { get; set; }
        [JsonProperty(PropertyName = "notify")]
        public string notify { get; set; }
        [JsonProperty(PropertyName = "latitude")]
        public Double latitude { get; set; }
        [JsonProperty(PropertyName = "longitude")]
        public Double longitude { get; set; }

        public PokeCard makePokeCard()
        {
            var description = "";
            // "*" is the everyone marker that notifyTrainers writes; any other value, null
            // included, gets the team text followed by the local user's team from
            // Constants.myTeam, not by the stored notify value.
            if (notify == "*")
                description = AppResources.AppResources.notiLureEveryone;
            else
                description = AppResources.AppResources.notiLureTeam + " " + Constants.myTeam;

            DateTime now = DateTime.Now;
            // Convert.ToInt16 rounds to the nearest whole minute, e.g. 12.6 minutes left gives 13;
            // an expiry already past gives a negative number, and more than 32767 minutes either
            // way throws OverflowException.
            int duration = Convert.ToInt16((exp_date.ToLocalTime() - now).TotalMinutes);

            // The card keeps a reference to this lure instance, not a copy.
            return new PokeCard()
            {
                lure = this,
                id = id,
                Status = CardStatus.Lure,
                Title = new FormattedString()
                {
                    Spans={
                        new Span{ Text=description}
                    }

                },
                Description = AppResources.AppResources.ByUser + " " + userName + " (" + points + ")",
                DueDate = exp_date.ToLocalTime(),
                DurationInMinutes = duration
            };
        }

    }
}
