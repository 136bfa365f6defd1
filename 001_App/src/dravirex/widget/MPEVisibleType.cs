namespace dravirex.widget {
    /// <summary>
    /// Names for the visibility values MPEView keeps in its visibility field.
    /// </summary>
    public static class MPEVisibleType {
        public const int Visible = MPEView.VISIBLE;
    }
}
