using System.Numerics;
using BracketMaster.ViewModels;
using BracketMaster.Models;
using Xamarin.Forms;
namespace BracketMaster.Views
{
    public partial class PerformancePage : SytelinContentPage
    {
    }
}
