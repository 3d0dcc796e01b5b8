/*
 * Two [Serializable] types: MyObject holds a username and a nested MyNewObject level.
 */
using System;
using UnityEngine;

namespace PriveRia
{
    [Serializable]
    public class MyObject
    {
        public string username;
        public MyNewObject newOjbect;
    }

    [Serializable]
    public class MyNewObject
    {
        public int level;
    }
}
