namespace MovieMaker.Models
{
    /// <summary>
    /// Engine command ids. Each engine context has its own vocabulary, and the member name is the
    /// command name on the wire (CommandBuilder sends ToString()), so names keep their spelling and
    /// casing, near-duplicates included.
    /// </summary>
    public enum MovieCommand
    {
        // Main editor (DefaultContext)
        PROJECT_TIMELINE_CREATE,
        PROJECT_TIMELINE_ADD_TRACK,
        SEEK_FROM_POSITION,
        SeekStreamPos,
        PLAYER_FULLSCREEN_SET_BOUND,
        PRE_FULL_SCREEN,
        SEEK_FULL_SCREEN,
        AddFilter,
        ChangeFilter,
        DeleteFilter,

        // Export (ExportContext)
        LOG_DIRECTORY,
        OPEN_MOVIE,
        EXPORT_MOVIE,
        EXPORT_TOTALPOS,
        EXPORT_CURRENTPOS,
        VERIFI_EXPORTCOMPLETED,
        STOPEXPORT_MOVIE,
        SAVE_XMLFILE,
        RESET_DISPLAY,
        SEND_FULLSCREEN_BOUND_COMMAND,
        TIMELINE_SEEK,
        START_CONSUMER,
        STOP_CONSUMER,

        // Material preview (PreviewContext)
        createPreviewService,
        resizeWin,
        closePreview,
        removeAllTracks,
        addTrack,
        addClip,
        addFilter,
        addVideoTransition,
        startPlay,
        saveProject,

        // Template editor (TemplateContext)
        LOG,
        LOAD,
        ALERT,
        ALERT_MULTI_VIDEO,
        PLAY_CONTROL,
        add_track,
        add_clip,
        add_multi_clip,
        alter_clip,
        alter_multi_clip,
        add_filter,
        remove_filter,
        add_transition,
        remove_transition,
        update_3d_content,
        enquery_scenes_info,
        missing_clips,

        /// <summary>Seek mode of IPlay.Seek: stay paused at the new frame.</summary>
        pause
    }
}
