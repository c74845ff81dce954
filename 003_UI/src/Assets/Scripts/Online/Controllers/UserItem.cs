using System;

namespace Assets.Scripts.Online.Controllers
{
    /// <summary>
    /// An amount of one store item the user owns.
    /// </summary>
    public class UserItem
    {
        public uint id;
        public uint amount;
    }
}
