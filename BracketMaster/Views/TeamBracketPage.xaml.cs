using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BracketMaster.Models;
using BracketMaster.ViewModels;

namespace BracketMaster.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class TeamBracketPage : SytelinContentPage
  {
    private readonly TeamBracketViewModel viewModel;
    
    public TeamBracketPage(TourneyYear tourneyYear)
    {
      InitializeComponent();

      // The view model is kept in a field as well as bound, because the handlers below read its
      // TourneyYear and Games directly.
      BindingContext = viewModel = new TeamBracketViewModel(tourneyYear);

      if (viewModel.RatingMetricAvailable.AnyMetricAvailable)
      {
        // Fairly arbitrary width for stack containing Bracket image
        // If no metrics are being displayed then don't fix the width.
        // That way, phones that are < 194 wide, like a Windows phone, 
        // can wrap text instead of scrolling sideways.
        BracketStack.WidthRequest = 194;
      }
      else
      {
        // Start-align the seed header label if no performance metrics available.
        SeedHeaderLabel.HorizontalTextAlignment = TextAlignment.Start;
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();

      // An empty list or a first game with a non-positive Id means the games were never loaded for
      // this year, so a return visit keeps the games already loaded.
      if (viewModel.Games.Count < 1 || viewModel.Games[0].Id <= 0)
        // Load only if the tourney is a new instance, or was set to a new year. Otherwise games are up to date
        viewModel.LoadTeamBracketCommand.Execute(null);
    }

    async void FullBracketClicked(object sender, EventArgs args)
    {
      await Navigation.PushAsync(new BracketPage(viewModel.TourneyYear));
    }

    async void TeamHistoryClicked(object sender, EventArgs e)
    {
      await Navigation.PushAsync(new TeamBirthsPage(new TeamBirthsViewModel(viewModel.TourneyYear.Team)));
    }

    async void ConferenceClicked(object sender, EventArgs e)
    {
      await Navigation.PushAsync(new ConferenceTeamsPage(new ConferenceTeamsViewModel(viewModel.TourneyYear.TeamBirth.Conference)));
    }

    async void GameView_Seed1Tapped(object sender, EventArgs e)
    {
      // Handlers are shared by every GameView, so the sender cast guards against any other source.
      var gameView = sender as GameView;
      if (gameView == null)
        return;

      // A seed with no team name has nothing to open, so the tap is ignored; the ?. chain also
      // covers a missing game or team.
      if (string.IsNullOrEmpty(gameView.Game?.Team1?.Name))
        return;

      // The new page takes the game's own year and tapped team, so tapping a seed opens that
      // team's bracket for the same tournament year.
      var teamsTourneyYear = new TourneyYear { Year = gameView.Game.Year, Team = gameView.Game.Team1 };
      await Navigation.PushAsync(new TeamBracketPage(teamsTourneyYear));
    }

    async void GameView_Seed2Tapped(object sender, EventArgs e)
    {
      var gameView = sender as GameView;
      if (gameView == null)
        return;

      if (string.IsNullOrEmpty(gameView.Game?.Team2?.Name))
        return;

      var teamsTourneyYear = new TourneyYear { Year = gameView.Game.Year, Team = gameView.Game.Team2 };
      await Navigation.PushAsync(new TeamBracketPage(teamsTourneyYear));
    }

    async void ToolbarItemHelp_Clicked(object sender, EventArgs e)
    {
      await Navigation.PushAsync(new HelpPage("HelpTeamBerth.html"));
    }
  }
}
