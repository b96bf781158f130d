/*
 * Holds the data one card shows (status, title, description, due date, duration and users going)
 * plus the lure or gym it came from, and forwards user actions to App.ParseManager. updateLike and
 * addGoingUser follow the same path. Each builds a small record with the card id and the lure or
 * gym, changes the local copy, then calls the server update. All three action methods are async
 * void, so callers cannot await them.
 */
using System;
using Xamarin.Forms;

namespace PokeNotifier
{
	public class PokeCard
	{
        public PokeCard() {}

        public Lure lure { get; set; }
        public Gym gym { get; set; }
        public string id { get; set; }
        public CardStatus Status { get; set; }

        public int UsersGoing { get; set; }

        public FormattedString Title { get; set; }
        public string Description { get; set; }
        public ContentView MessageView { get; set; }
        public ContentView ActionView { get; set; }
        public DateTime DueDate { get; set; }
        public int DurationInMinutes { get; set; }


        /// <summary>
        /// Only the id is passed to HideId; none of the card's other fields are used.
        /// </summary>
        public async void deleteCard() {
            await App.ParseManager.HideId(this.id);
        }

        public async void updateLike(bool add) { 

            Liked_Object like_object = new Liked_Object();
            like_object.id = this.id;

            // Only one of lure or gym is copied. Lure status uses the lure, and every other status
            // uses the gym, leaving the other field unset in the record.
            if (this.Status == CardStatus.Lure) {
                like_object.lure = this.lure;
            } else {
                like_object.gym = this.gym;   
            }

            if(add) {
                await App.ParseManager.AddLocalLike(like_object);
            } else {
                await App.ParseManager.RemoveLocalLike(like_object);
            }

            // The server update runs after the local add or remove has finished. It runs in both
            // branches and receives the same record.
            await App.ParseManager.updateLike(like_object);
        }


        public async void addGoingUser(bool isGoing) {
            Going_User going_user = new Going_User();
            going_user.id = this.id;

            // Same status split as updateLike: the lure for Lure status, the gym otherwise.
            if (this.Status == CardStatus.Lure)
            {
                going_user.lure = this.lure;
            }
            else
            {
                going_user.gym = this.gym;
            }

            if (isGoing)
            {
                await App.ParseManager.AddLocalGoingUser(going_user);
            }
            else
            {
                await App.ParseManager.RemoveLocalGoingUser(going_user);
            }

            await App.ParseManager.updateGoingUser(going_user);
        }
}
}
