// PokeNotifier's Parse Cloud Code.

// deactivateAllLocations({ user: objectId }): sets active to false on every Location of that user,
// so that the location the app activates next is the only active one.
Parse.Cloud.define("deactivateAllLocations", async (request) =>
{
    const userId = request.params.user;
    if (typeof userId !== "string" || userId.length === 0)
    {
        throw new Parse.Error(Parse.Error.INVALID_QUERY, "deactivateAllLocations needs { user: objectId }");
    }
    const user = new Parse.User();
    user.id = userId;

    const query = new Parse.Query("Location");
    query.equalTo("user", user);
    query.limit(1000);
    const locations = await query.find({ useMasterKey: true });
    for (const location of locations)
    {
        location.set("active", false);
    }
    await Parse.Object.saveAll(locations, { useMasterKey: true });
    return "Deactivated " + locations.length + " location(s)";
});
