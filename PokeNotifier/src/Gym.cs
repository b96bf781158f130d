/*
 * Represents a gym notification whose properties are bound to JSON keys through Newtonsoft
 * attributes. makePokeCard turns it into a PokeCard for display, with a back-reference to this
 * object, the date converted to local time and a two-part formatted title.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PokeNotifier
{
	public class Gym: INotification
	{
		public Gym ()
		{
		}

		[JsonProperty(PropertyName = "id")]
		public string id { get; set; }

		[JsonProperty(PropertyName = "date")]
		public DateTime date { get; set; }

		[JsonProperty(PropertyName = "team")]
		public string team { get; set; }

		[JsonProperty(PropertyName = "userName")]
		public string userName { get; set; }

		/// <summary>
		/// The property name differs in case from the JSON key "userId"; the attribute binds the
		/// two.
		/// </summary>
		[JsonProperty(PropertyName = "userId")]
		public string userID { get; set; }

		[JsonProperty(PropertyName = "points")]
		public int points { get; set; }

		[JsonProperty(PropertyName = "gym_level")]
		public int gym_level { get; set; }  

		[JsonProperty(PropertyName = "users_going")]
		public int users_going { get; set; }

		[JsonProperty(PropertyName = "latitude")]
		public double latitude { get; set; }

		[JsonProperty(PropertyName = "longitude")]
		public double longitude { get; set; }

		public PokeCard makePokeCard() {
			// The description joins the ByUser text, the user name and the points in brackets, so
			// points 120 ends with "(120)".
			return new PokeCard {
				gym = this,
				id = id,
				Status = CardStatus.Gym,
				UsersGoing = users_going,
				Description = AppResources.AppResources.ByUser + " " + userName + " (" + points + ")",
				DueDate = date.ToLocalTime(),
				Title = new FormattedString {
					Spans = {
						new Span {
							// The second span is bold and holds the level, so gym_level 3 shows
							// the title text followed by "3 Gym".
							Text = AppResources.AppResources.notiTitleGym + " "
						},
						new Span {
							Text = gym_level.ToString () + " Gym",
							FontAttributes = FontAttributes.Bold
						}
					}
				}
			};
		}
	}
}
