/*
 * A WinForms window for searching songs and showing one song's link and lyrics. The constructor
 * fills the source drop-down with the enabled sources. The search button lists page 1 of results
 * for the chosen source and the typed word. Double-clicking a result asks ApiHelper for its data,
 * falls back to ReSearch with a 0.8 threshold when that reports false, and prints the link
 * followed by the lyric lines.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MusicHelper;
using MusicSpy.Properties;

namespace MusicSpy
{
    /// <summary>
    /// 主窗口：选择音乐源，搜索歌曲，双击歌曲获取链接和歌词
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Search always asks for page 1 with this page size.
        /// </summary>
        private const int PageSize = 20;
        private readonly ComboBox cmbSource = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox txtWord = new TextBox { Dock = DockStyle.Top };
        private readonly Button btnSearch = new Button { Dock = DockStyle.Top, Text = "搜索", Image = Resources.search_normal };
        private readonly ListBox lstSongs = new ListBox { Dock = DockStyle.Fill };
        private readonly TextBox txtInfo = new TextBox { Dock = DockStyle.Bottom, Height = 180, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public MainForm()
        {
            Text = "MusicSpy";
            ClientSize = new System.Drawing.Size(480, 520);
            // WinForms docks controls from the last in the collection to the first, so cmbSource
            // lands on top with txtWord and btnSearch below it, txtInfo lands at the bottom, and
            // lstSongs at index 0 fills what is left.
            Controls.AddRange(new Control[] { lstSongs, txtInfo, btnSearch, txtWord, cmbSource });
            // Items.AddRange takes object[], so the sources are cast; disabled sources are left
            // out, and each item is displayed through its ToString.
            cmbSource.Items.AddRange(ApiHelper.GetSources().Where(s => s.Enabled).ToArray<object>());
            // Setting SelectedIndex to 0 on an empty list would throw ArgumentOutOfRangeException.
            if (cmbSource.Items.Count > 0)
            {
                cmbSource.SelectedIndex = 0;
            }
            btnSearch.Click += (sender, e) => Search();
            // The as-cast gives null when nothing is selected, and ShowSong then returns at once.
            lstSongs.DoubleClick += (sender, e) => ShowSong(lstSongs.SelectedItem as Music);
        }

        private void Search()
        {
            var source = (MusicSource)cmbSource.SelectedItem;
            // Earlier results are cleared before the new page is added.
            lstSongs.Items.Clear();
            lstSongs.Items.AddRange(ApiHelper.Search(source.Value, txtWord.Text, 1, PageSize).ToArray<object>());
        }

        private void ShowSong(Music music)
        {
            if (music == null)
            {
                return;
            }
            // When GetData returns true, the same object is displayed below; otherwise the song
            // found by ReSearch replaces it.
            if (!ApiHelper.GetData(music))
            {
                try
                {
                    music = ApiHelper.ReSearch(music, 0.8);
                }
                catch (Exception ex)
                {
                    // ReSearch reports a failed lookup as an exception; its message is shown, and
                    // the info box keeps its earlier text.
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            // string.Join calls ToString on each lyric element, giving one line per element below
            // the link.
            txtInfo.Text = music.Url + Environment.NewLine + string.Join(Environment.NewLine, music.GetLrc());
        }
    }
}
