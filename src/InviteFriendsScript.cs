using UnityEngine;

public class InviteFriendsScript : MonoBehaviour
{
    public void inviteFriends()
    {
    }
}
