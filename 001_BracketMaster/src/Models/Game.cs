namespace BracketMaster.Models
{
    public class Game
    {
        public int Id { get; set; }
        public int FormatFlags { get; set; }
        public int Sport { get; set; }

        public int? NextGameId { get; set; }
        public int EventId { get; set; }
        public bool HasBeenPlayed { get; set; }
        public int Team1Id { get; set; }
        public int Team2Id { get; set; }
        public int Seed1Id { get; set; }
        public int Seed2Id { get; set; }
        public int Seed1Score { get; set; }
        public int Seed2Score { get; set; }
        /// <summary>
        /// Set together with scores of 1 and 0 by the pick view. The scores alone decide which
        /// checkbox shows as picked.
        /// </summary>
        public bool Seed1Won { get; set; }
        public string SeedParameters { get; set; }
        public int? WinnerId { get; set; }
        public int? LoserId { get; set; }
        public int? Max { get; set; }
        public string StreamAddress { get; set; }
    }
}
