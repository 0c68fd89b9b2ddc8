/*
 * Keeps the current login and password plus a map of logins waiting for confirmation, and stores
 * all three in Soomla key-value storage. Load builds an instance from storage and restores the map
 * from JSON. When either credential is missing, Load falls back to the given defaults and saves
 * them. Adding a login to the map saves the whole state at once.
 */
using System;
using UnityEngine;

public class JcLogin
{
    public const string FakeLoginPostfix = "@fake.nns";
    const string PasswordKey = "JcConnectionHelper.Pass";
    const string LoginKey = "JcConnectionHelper.Login";

    const string LoginWithPassToConfirmKey = "JcConnectionHelper.LoginWithPassToConfirm";

    /// <summary>
    /// Pairs of login and password waiting for confirmation, written as JSON by JsonUtility on
    /// every Save.
    /// </summary>
    public SerializableDictionary<string, string> _loginWithPassToConfirm;

    private JcLogin()
    {
    }

    public string Login { get; set; }
    public string Password { get; set; }


    public static JcLogin Load(string defaultLogin, string defaultPass)
    {
        var jcLogin = new JcLogin();
        string loginWithPassToConfirm = null;
        // Any storage failure is ignored. Fields read before the failure keep their values and the
        // rest stay null, which the checks below handle.
        try
        {
            jcLogin.Password = Soomla.KeyValueStorage.GetValue(PasswordKey);
            jcLogin.Login = Soomla.KeyValueStorage.GetValue(LoginKey);
            loginWithPassToConfirm = Soomla.KeyValueStorage.GetValue(LoginWithPassToConfirmKey);
        }
        catch (Exception)
        {
        }

        if (string.IsNullOrEmpty(loginWithPassToConfirm))
        {
            jcLogin._loginWithPassToConfirm = new SerializableDictionary<string, string>();
        }
        else
        {
            jcLogin._loginWithPassToConfirm = JsonUtility.FromJson<SerializableDictionary<string, string>>(loginWithPassToConfirm);
        }

        // If either the login or the password is missing, both are replaced by the defaults and
        // written back at once, so the next Load finds them.
        if (string.IsNullOrEmpty(jcLogin.Login) ||
            string.IsNullOrEmpty(jcLogin.Password))
        {
            jcLogin.Login = defaultLogin;
            jcLogin.Password = defaultPass;
            jcLogin.Save();
        }

        return jcLogin;
    }

    public bool IsTempLogin()
    {
        // True when FakeLoginPostfix occurs anywhere in the login, not only at its end.
        return Login.Contains(FakeLoginPostfix);
    }

    public void ClearLoginToCofirm()
    {
        // Clears the map only in memory; the stored copy keeps its entries until Save runs.
        _loginWithPassToConfirm.Clear();
    }

    public string GetLastAddedLoginToCofirm()
    {
        string result = null;
        // Walks every key and keeps the last one the enumeration yields; returns null when the map
        // is empty.
        foreach (var login in _loginWithPassToConfirm.Keys)
        {
            result = login;
        }
        return result;
    }

    public void AddLoginToWaitConfirm(string login, string pass)
    {
        if (_loginWithPassToConfirm.ContainsKey(login))
        {
            _loginWithPassToConfirm[login] = pass;
        }
        else
        {
            _loginWithPassToConfirm.Add(login, pass);
        }
        // Save also rewrites the current login and password, not only the map.
        Save();
    }

    public string TryGetPasswordFromWaitToConfirmLogin(string login)
    {
        string value;
        if (_loginWithPassToConfirm.TryGetValue(login, out value))
        {
            return value;
        }
        // Null means the login is not waiting for confirmation.
        return null;
    }

    public void Save()
    {
        Soomla.KeyValueStorage.SetValue(PasswordKey, Password);
        Soomla.KeyValueStorage.SetValue(LoginKey, Login);
        Soomla.KeyValueStorage.SetValue(LoginWithPassToConfirmKey, JsonUtility.ToJson(_loginWithPassToConfirm));
    }
}
