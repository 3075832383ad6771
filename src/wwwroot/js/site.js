// The site's own scripts go here; the layout loads this file on every page.
