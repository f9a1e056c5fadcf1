// Scripts of the GARRALIA270 XML report (none needed by the plain layout)
