/*
 * Keeps the current user as JSON in CharInfo's EverUserInfo. Every getter parses that string
 * again, so changes to a returned User persist only through SynCurrentUser. Getters return -1 or
 * null when nothing parses.
 */
using Models;
using UnityEngine;

public class UserStore
{
    public UserStore()
    {
    }

    public static bool IsLogin()
    {
        // A user counts as logged in only when its Id is not 0.
        User userInfo = JsonUtility.FromJson<User>(Singleton<CharInfo>.Instance.EverUserInfo);
        if (userInfo != null && userInfo.Id != 0)
        {
            return true;
        }
        return false;
    }

    public static User GetCurrentUser()
    {
        return JsonUtility.FromJson<User>(Singleton<CharInfo>.Instance.EverUserInfo);
    }

    public static int GetUserId()
    {
        User cur = GetCurrentUser();
        return cur == null ? -1 : cur.Id;
    }

    public static string GetNickname()
    {
        User cur = GetCurrentUser();
        return cur == null ? null : cur.UserName;
    }

    public static string GetToken()
    {
        User cur = GetCurrentUser();
        return cur == null ? null : cur.Token;
    }

    public static int GetLoginType()
    {
        User cur = GetCurrentUser();
        return cur == null ? -1 : cur.Type;
    }

    public static string GetShopName()
    {
        User cur = GetCurrentUser();
        return cur == null ? null : cur.ShopName;
    }

    public static string GetShopPhone()
    {
        User cur = GetCurrentUser();
        return cur == null ? null : cur.ShopPhone;
    }

    public static string GetShopAddress()
    {
        User cur = GetCurrentUser();
        return cur == null ? null : cur.ShopAddress;
    }

    public static void GuestLogin()
    {
        // The guest gets only a localized name and overwrites any stored user.
        User user = new User
        {
            UserName = dorlaTor.LangManager.GetTextItem(281)
        };
        Singleton<CharInfo>.Instance.MarkEverUserInfo(JsonUtility.ToJson(user));
    }

    public static void SaveShopInfo(string name, string phone, string address)
    {
        User user = GetCurrentUser();
        // Nothing is saved when no user is stored.
        if (user != null)
        {
            user.ShopName = name;
            user.ShopPhone = phone;
            user.ShopAddress = address;
            SynCurrentUser(user);
        }
    }

    public static void SynCurrentUser(User user)
    {
        // A null user leaves the stored JSON unchanged.
        if (user != null)
        {
            Singleton<CharInfo>.Instance.MarkEverUserInfo(JsonUtility.ToJson(user));
        }
    }
}
