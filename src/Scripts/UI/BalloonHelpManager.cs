/*
 * Opens a help balloon each time "BalloonHelpManager.Init" is sent and closes every balloon it
 * opened on "BalloonHelpManager.CloseAll". Each balloon is the layout manager's "balloonhelp"
 * dialog, and it is remembered when opened, so CloseAll can reach it and then forget it.
 */
using System.Collections.Generic;
using System.Reflection;
using GameKit.DependencyInjection;
using GameKit.Logging;
using GameKit.Services;
using UnityEngine;

namespace Scripts.UI
{
    /// <summary>
    /// Opens the map's help balloons on "BalloonHelpManager.Init" and closes every open one on
    /// "BalloonHelpManager.CloseAll".
    /// </summary>
    public class BalloonHelpManager : MonoBehaviour
    {
        private static readonly ILog log = new UnityLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly List<Dialog> openBalloons = new List<Dialog>();

        public void Start()
        {
            var messageService = IoC.Resolve<IMessageService>();
            messageService.Register("BalloonHelpManager.Init", Init);
            messageService.Register("BalloonHelpManager.CloseAll", CloseAll);
        }

        private void Init()
        {
            log.Method();

            var balloon = IoC.Resolve<ILayoutManager>().GetDialog("balloonhelp");
            balloon.Open();
            openBalloons.Add(balloon);
        }

        private void CloseAll()
        {
            log.Method();

            foreach (var balloon in openBalloons)
            {
                balloon.Close();
            }
            // The list is emptied, so a second CloseAll does not close the same balloons again;
            // Close itself only starts each fade.
            openBalloons.Clear();
        }
    }
}
