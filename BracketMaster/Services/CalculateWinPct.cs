/*
 * Estimates the favored team's win probability for a game, meaning the team with the smaller
 * adjusted rank. Calculate takes both teams' ScrutinousRank values and breaks exact ties with
 * SagarinRank. It maps the rank gap to a base percentage through WinPctByRankDiff. When the game
 * and both teams have geolocations, it adds a linear adjustment from WinPctDistanceAdjust, built
 * on Haversine distances from each team to the game site.
 */
using BracketMaster.Models;
using System;
using System.Linq;

namespace BracketMaster.Services
{
    public static class CalculateWinPct
    {
        public static double Calculate(Game game)
        {
            double winPct = 0.0;
            double team1Seed = game.Seed1.ScrutinousRank;
            double team2Seed = game.Seed2.ScrutinousRank;

            // Adjust for tie-breaker: Same Conf. and Seed (Ex. #1 Duke vs. #1 UNC)
            if (team1Seed == team2Seed)
            {
                int team1Rank = game.Seed1.SagarinRank;
                int team2Rank = game.Seed2.SagarinRank;

                // The team with the smaller SagarinRank keeps its value and the other gets 0.1
                // added, so rankDiff becomes 0.1; equal SagarinRanks push team 1 down.
                if (team1Rank < team2Rank)
                {
                    team2Seed += 0.1;
                }
                else
                {
                    team1Seed += 0.1;
                }
            }

            // The absolute value keeps the gap the same whichever team is listed first.
            double rankDiff = Math.Abs(team2Seed - team1Seed);

            winPct = WinPctByRankDiff(rankDiff);

            // Adjust Win% for Geolocation Distance
            bool useGeolocationForWinPct = true;
            if (game.Geolocation == null || game.Team1.Geolocation == null || game.Team2.Geolocation == null)
            {
                useGeolocationForWinPct = false;
            }

            if(useGeolocationForWinPct)
            {
                double team1Distance = Haversine(game.Team1.Geolocation.Latitude, game.Team1.Geolocation.Longitude, 
                    game.Geolocation.Latitude, game.Geolocation.Longitude);
                double team2Distance = Haversine(game.Team2.Geolocation.Latitude, game.Team2.Geolocation.Longitude, 
                    game.Geolocation.Latitude, game.Geolocation.Longitude);

                // The team with the smaller rank value is passed first, so the adjustment is
                // oriented toward the favorite; after the tie-break the two values cannot be
                // equal.
                if (team1Seed <= team2Seed)
                {
                    winPct += WinPctDistanceAdjust(rankDiff, team1Distance, team2Distance);
                }
                else
                {
                    winPct += WinPctDistanceAdjust(rankDiff, team2Distance, team1Distance);
                }
            }

            return winPct;
        }

        static double WinPctByRankDiff(double rankDiff)
        {
            double winPct = 0.0;
            if (rankDiff > 180)
            {
                winPct = 0.992;
            }
            else if (rankDiff > 140)
            {
                winPct = 0.981;
            }
            else
            {
                // Example: rankDiff 10 gives -0.002 + 0.0556 + 0.595 = 0.6486, and a gap of 0
                // gives 0.595; at 140 the curve reaches about 0.981, meeting the flat step above
                // it.
                winPct = -0.00002 * (rankDiff * rankDiff) + 0.00556 * rankDiff + 0.595;
            }
            return winPct;
        }

        static double WinPctDistanceAdjust(double rankDiff, double team1Distance, double team2Distance)
        {
            double distanceAdjust = 0.0;

            // The result is the underdog's distance minus the favorite's, scaled, so it is
            // positive when the favorite is closer; gaps over 10 and up to 35 use the larger
            // factor, e.g. rankDiff 20 with distances 100 and 600 adds 0.01.
            if (rankDiff > 10 && rankDiff <= 35)
            {
                distanceAdjust = 0.00002 * (team2Distance - team1Distance);
            }
            else
            {
                distanceAdjust = 0.000008 * (team2Distance - team1Distance);
            }

            return distanceAdjust;
        }

        public static double Haversine(
            double lat1,
            double lon1,
            double lat2,
            double lon2
            )
        {
            // Convert the latitudes 
            // and longitudes from degree to radians.
            lat1 = toRadians(lat1);
            lat2 = toRadians(lat2);
            lon1 = toRadians(lon1);
            lon2 = toRadians(lon2);

            // Haversine Formula
            double dlon = lon2 - lon1;
            double dlat = lat2 - lat1;

            double sinHalfDlat = Math.Sin(dlat / 2);
            double sinHalfDlon = Math.Sin(dlon / 2);

            double a = sinHalfDlat * sinHalfDlat + Math.Cos(lat1) * Math.Cos(lat2) * sinHalfDlon * sinHalfDlon;

            // Inputs are in degrees; the constant multiplies asin the way 2R does in the haversine
            // formula, so the result is in that radius's unit.
            return (7917.512 * Math.Asin(Math.Sqrt(a)));
        }

        static double toRadians(double angle)
        {
            return (angle * Math.PI) / 180.0;
        }
    }
}
